using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Поведение для перемещения объекта над тягой. 
/// </summary>
public class PathWalker : MonoBehaviour
{
    /// <summary>
    /// Selects which local axis of Walker is turned to face the direction of motion.
    /// </summary>
    public enum OrientType
    {
        ByRight,
        ByUp,
    }

    /// <summary>
    /// Объект, движение которого будет управляться с помощью скрипта. Если объект не указан, то объект берет на себя движение самостоятельно.
    /// </summary>
    public Transform Walker;
    /// <summary>
    /// Скорость движения объекта
    /// </summary>
    public float Speed = 1f;
    /// <summary>
    /// Флаг указывает на необходимость поворачивать объект в зависимости от кривизны пути
    /// </summary>
    public bool OrientToPath = true;
    public OrientType OrientBy = OrientType.ByRight;

    public bool WalkOnStart = true;
    public iTween.LoopType LoopType = iTween.LoopType.loop;
    public bool MoveToPath = false;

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

    public PathMarkers Path;

    Vector2 m_oldPosition;
    System.Action m_doneCallback;

    void Awake()
    {
        // Set in Awake so Start and StartWalk always have a Walker to move.
        if (Walker == null)
            Walker = this.transform;
    }

    void Start()
    {
        m_oldPosition = new Vector2(Walker.position.x, Walker.position.y);

        if (WalkOnStart)
            StartWalk(null);
    }

    public void StartWalk(System.Action doneCallback)
    {
        m_doneCallback = doneCallback;

        // A PathMarkers reference, when set, replaces the local WayPoints list.
        var wayPoints = Path == null ? WayPoints.ToArray() : Path.WayPoints.ToArray();
    
        var tweenParams = Utils.Hash("path", wayPoints,
                  "speed", Speed,
                  "easetype", "linear",
                  "looptype", LoopType,
                  "movetopath", MoveToPath);

        // Orientation is driven by the tween's update callback, so it happens only while a walk is
        // running.
        if (OrientToPath)
        {
            tweenParams.Add("onupdate", "UpdateWalk");
            tweenParams.Add("onupdatetarget", this.gameObject);
        }
        if (doneCallback != null)
        {
            tweenParams.Add("oncomplete", "DoneWalk");
            tweenParams.Add("oncompletetarget", this.gameObject);
        }
        iTween.MoveTo(Walker.gameObject, tweenParams);
    }

    void UpdateWalk()
    {
        var pos = Walker.position;
        var currentPosition = new Vector2(pos.x, Walker.position.y);
        // Direction is the displacement since the last turn. A zero move is skipped because a zero
        // vector has no direction.
        var move = currentPosition - m_oldPosition;
        if (move.magnitude > 0f)
        {
            m_oldPosition = currentPosition;
            switch (OrientBy)
            {
            case OrientType.ByRight: Walker.right = move; break;
            case OrientType.ByUp: Walker.up = move; break;
            }
        }
    }

    void DoneWalk()
    {
        if (m_doneCallback != null)
        {
            // The callback is cleared before it is called, so it can start a new walk with a new
            // callback without that callback being wiped.
            var tmp = m_doneCallback;
            m_doneCallback = null;
            tmp();
        }
    }

    void OnDrawGizmos()
    {
        // When a PathMarkers is assigned, that object draws the path itself.
        if (Path != null)
            return;

        if (WayPoints.Count < 2 || !DrawInEditor)
            return;

        // Проверяем наличие всех необходимых точек
        foreach (var p in WayPoints)
        {
            if (p == null)
                return; // Rendering stop
        }

        iTween.DrawPathGizmos(WayPoints.ToArray(), PathColor);

        Gizmos.color = PointColor;
        WayPoints.ForEach(wp => Gizmos.DrawWireSphere(wp.position, 20f));
    }
}
