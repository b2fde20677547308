using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Поведение для указания точек пути через которые должен пройти определенный юнит или группа юнитов. Точки пути указываются с помощью
/// скрипта, относительно позиции объекта PathMarkers.
/// </summary>
public class PathMarkers : MonoBehaviour
{
    /// <summary>
    /// Трансформы описывающие путь движения 
    /// </summary>
    public List<Transform> WayPoints = new List<Transform>();
    /// <summary>
    /// Цвет отрисовки тяги
    /// </summary>
    public Color PathColor = Color.green;
    /// <summary>
    /// Цвет отрисовки точек пути
    /// </summary>
    public Color PointColor = Color.red;
    /// <summary>
    /// Флаг указывающий необходимость учитывать данный скрипт при отрисовке виджетов в scene
    /// </summary>
    public bool DrawInEditor = true;

    void OnDrawGizmos()
    {
        // Fewer than two points do not form a path, and drawing can be turned off per object.
        if (WayPoints.Count < 2 || !DrawInEditor)
            return;

        // Проверяем наличие всех необходимых точек
        foreach (var p in WayPoints)
        {
            // A single unassigned waypoint skips drawing entirely rather than drawing part of the
            // path.
            if (p == null)
                return; // Rendering stop
        }

        iTween.DrawPathGizmos(WayPoints.ToArray(), PathColor);

        Gizmos.color = PointColor;
        WayPoints.ForEach(wp => Gizmos.DrawWireSphere(wp.position, 20f));
    }

}
