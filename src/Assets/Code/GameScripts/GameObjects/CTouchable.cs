/*
 * Gives the object a default collider on Awake and raises OnTouch with the object whenever Touched
 * runs.
 */
using UnityEngine;

[Page.AcquireInputEvents]
[ComponentDescription(Name = "Touchable")]
public class CTouchable : ComponentBase
{
    public EventPoint OnTouch = new EventPoint();

    void Awake()
    {
        Utils.SetupDefaultCollider(this.gameObject);
    }

    void Touched()
    {
        OnTouch.Raise(gameObject);
    }
}
