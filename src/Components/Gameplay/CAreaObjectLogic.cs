/*
 * Scrolls the main texture of each listed object every frame while Active is set, shifting its
 * texture offset along Direction at that object's own Speed. Disable and Enable only toggle that
 * flag. A RestartGame event puts every offset back to zero.
 */
using System;
using UnityEngine;

using Action = System.Action;

[ComponentDescription(Name = "Area Object Logic (Texture Offset Move)")]
[UserComponent("ПАРАМЕТРЫ СКРОЛЛЕРА БЭКА")]
public class CAreaObjectLogic : ComponentBase
{
    [System.Serializable]
    public class ObjectData
    {
        public GameObject Obj;
        [UserProperty("Скорость скроллирования")]
        public float Speed;
    }

    [UserProperty("Объекты")]
    public ObjectData[] Objects;
    [UserProperty("Направление скроллирование по X и Y (0 - скроллирование по оси нет)")]
    public Vector2 Direction = new Vector2(0.0f, 1.0f);

    public bool Active = true;

    void Update()
    {
        if (Active)
        {
            foreach (var info in Objects)
            {
                var movingTextureOffset = info.Obj.renderer.material.mainTextureOffset;
                // Multiplying by deltaTime makes Speed a rate per second rather than per frame; a
                // zero Direction component leaves that axis still.
                movingTextureOffset.x += Direction.x * info.Speed * Time.deltaTime;

                // Wraps by one whole texture to keep the offset near -1..1 without a visible jump;
                // for example 0.98 plus a 0.05 step gives 1.03, which becomes 0.03.
                if (movingTextureOffset.x > 1)
                {
                    movingTextureOffset.x -= 1;
                }

                if (movingTextureOffset.x < -1)
                {
                    movingTextureOffset.x += 1;
                }

                movingTextureOffset.y += Direction.y * info.Speed * Time.deltaTime;

                if (movingTextureOffset.y > 1)
                {
                    movingTextureOffset.y -= 1;
                }

                if (movingTextureOffset.y < -1)
                {
                    movingTextureOffset.y += 1;
                }

                // The offset is a Vector2 struct copy, so it must be written back for the change
                // to show.
                info.Obj.renderer.material.mainTextureOffset = movingTextureOffset;
            }
        }
    }

    void Disable()
    {
        Active = false;
    }

    void Enable()
    {
        Active = true;
    }

    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        foreach (var info in Objects)
        {
            info.Obj.renderer.material.mainTextureOffset = Vector2.zero;
        }
    }
}
