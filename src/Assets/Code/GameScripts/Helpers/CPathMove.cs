using UnityEngine;

/// <summary>
/// Компонент движения объекта по тяге.
/// </summary>
[ComponentDescription(Name = "Path Moved Logic Component")]
public class CPathMove : ComponentBase
{
    /// <summary>
    /// Продолжительность движения.
    /// </summary>
    public float Time;
    /// <summary>
    /// Цвет пути.
    /// </summary>
    public Color PathColor;
    /// <summary>
    /// Цвет точек пути.
    /// </summary>
    public Color PointColor;
    /// <summary>
    /// Массив трансформов описывающих путь.
    /// </summary>
    public Transform[] Path;
    /// <summary>
    /// Событие будет вызвано по окончанию движения.
    /// </summary>
    public EventPoint OnComplete = new EventPoint();
	
	// Use this for initialization
	void Start ()
    {
        // Tweens a plain value from 0 to 100 over Time seconds at constant speed, and OnMoveUpdate
        // turns each value into a position on Path.
        iTween.ValueTo(gameObject, Utils.Hash("from", 0f,
                                              "to", 100f,
                                              "time", Time,
                                              "easetype", iTween.EaseType.linear,
                                              "onupdate", "OnMoveUpdate",
                                              "onupdatetarget", gameObject,
                                              "oncomplete", "OnMoveEnd",
                                              "force_ignore_physics", true,
                                              "oncompletetarget", gameObject
                                              ));
	}


    void OnMoveUpdate(float value)
    {
        // Dividing by 100 maps the tween range to the 0..1 path fraction: a value of 25 places the
        // object a quarter of the way along.
        iTween.PutOnPath(gameObject, Path, value / 100); 
    }


    void OnMoveEnd()
    {
        OnComplete.Raise(gameObject);
    }

    void OnDrawGizmos()
    {
        // Fewer than two points do not form a path, so nothing is drawn.
        if (Path.Length < 2)
            return;

        iTween.DrawPathGizmos(Path, PathColor);

        Gizmos.color = PointColor;
        foreach (var n in Path)
            Gizmos.DrawWireSphere(n.position, 20f);
    }

}
