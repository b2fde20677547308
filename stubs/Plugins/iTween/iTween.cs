// Stand-in for iTween 2.0 (Bob Berkebile, pixelplacement): each tween is an iTween component on its object that moves, turns or scales it over game time with iTween's easings and loops, and sends its onupdate/oncomplete callbacks as messages.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch }

    public enum LoopType { none, loop, pingPong }

    private const float LookAhead = 0.05f;

    private Hashtable m_args;
    private string m_type;
    private string m_method;
    private Func<float, float> m_ease;
    private LoopType m_loopType;
    private float m_time;
    private float m_runningTime;
    private float m_percentage;
    private float m_value;
    private bool m_isRunning;
    private bool m_reverse;
    private bool m_loop;
    private bool m_disposed;
    private bool m_isLocal;
    private Vector3 m_from;
    private Vector3 m_to;
    private Vector3 m_applied;
    private Vector3[] m_path;

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }

    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Args("scale", scale, time)); }

    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, "punch", "position"); }

    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "punch", "rotation"); }

    public static void PunchRotation(GameObject target, Vector3 amount, float time) { PunchRotation(target, Args("amount", amount, time)); }

    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }

    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Args("amount", amount, time)); }

    /// <summary>
    /// Always builds a float tween, and reads from and to with float casts below. iTween chooses
    /// the method from the type of from (float, Vector2, Vector3, Color or Rect), so any other type
    /// fails here with an invalid cast.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "float"); }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        target.transform.position = Interp(ControlPoints(Positions(path)), percent);
    }

    /// <summary>
    /// Draws nothing here, unlike iTween, whose DrawPathGizmos draws the path through the given
    /// transforms with Gizmos lines in the given color.
    /// </summary>
    public static void DrawPathGizmos(Transform[] path, Color color)
    {
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            item.Dispose();
        }
    }

    public static void Pause(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            item.enabled = false;
        }
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>())
        {
            item.enabled = true;
        }
    }

    public static int Count(GameObject target)
    {
        return Count(target, "");
    }

    public static int Count(GameObject target, string type)
    {
        return Array.FindAll(target.GetComponents<iTween>(), t => !t.m_disposed && (t.m_type + t.m_method).StartsWith(type, StringComparison.OrdinalIgnoreCase)).Length;
    }

    private static Hashtable Args(string key, Vector3 value, float time)
    {
        Hashtable args = new Hashtable();
        args[key] = value;
        args["time"] = time;
        return args;
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.m_type = type;
        tween.m_method = method;
        tween.m_args = new Hashtable();
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value is int || item.Value is double ? Convert.ToSingle(item.Value) : item.Value;
            tween.m_args[item.Key.ToString().ToLowerInvariant()] = value;
        }
    }

    /// <summary>
    /// Only time, islocal, looptype and easetype are read, with iTween's defaults of one second and
    /// easeOutExpo. Keys that iTween honours, such as delay, onstart, ignoretimescale or name, have
    /// no effect here, so a tween starts moving on its first Update.
    /// </summary>
    private void Start()
    {
        m_time = m_args.Contains("time") ? (float)m_args["time"] : 1f;
        m_isLocal = m_args.Contains("islocal") && (bool)m_args["islocal"];
        m_loopType = m_args.Contains("looptype") ? ParseEnum<LoopType>(m_args["looptype"]) : LoopType.none;
        m_ease = Easing(m_args.Contains("easetype") ? ParseEnum<EaseType>(m_args["easetype"]) : EaseType.easeOutExpo);
    }

    private void Update()
    {
        if (m_disposed)
        {
            return;
        }
        if (!m_isRunning)
        {
            TweenStart();
            if (m_disposed)
            {
                return;
            }
        }
        if (m_reverse ? m_percentage > 0f : m_percentage < 1f)
        {
            Apply();
            CallBack("onupdate");
            m_runningTime += Time.deltaTime;
            float done = m_time > 0f ? m_runningTime / m_time : 1f;
            m_percentage = m_reverse ? 1f - done : done;
        }
        else
        {
            TweenComplete();
        }
    }

    private void TweenStart()
    {
        if (!m_loop)
        {
            ConflictCheck();
            if (m_disposed)
            {
                return;
            }
            GenerateTargets();
        }
        m_isRunning = true;
    }

    private void TweenComplete()
    {
        m_isRunning = false;
        m_percentage = m_percentage > 0.5f ? 1f : 0f;
        Apply();
        if (m_type == "value")
        {
            CallBack("onupdate");
        }
        if (m_loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            if (m_loopType == LoopType.loop)
            {
                m_percentage = 0f;
                Apply();
            }
            else
            {
                m_reverse = !m_reverse;
            }
            m_runningTime = 0f;
            m_loop = true;
        }
        CallBack("oncomplete");
    }

    private void Dispose()
    {
        m_disposed = true;
        Destroy(this);
    }

    // As iTween: a new tween replaces a running one of the same kind on the object, unless both are identical.
    private void ConflictCheck()
    {
        foreach (iTween item in GetComponents<iTween>())
        {
            if (item.m_type == "value")
            {
                return;
            }
            if (item == this || item.m_disposed || !item.m_isRunning || item.m_type != m_type)
            {
                continue;
            }
            if (item.m_method != m_method)
            {
                return;
            }
            bool identical = item.m_args.Count == m_args.Count;
            foreach (DictionaryEntry arg in m_args)
            {
                identical = identical && item.m_args.Contains(arg.Key) && Equals(item.m_args[arg.Key], arg.Value);
            }
            if (identical)
            {
                Dispose();
            }
            else
            {
                item.Dispose();
            }
            return;
        }
    }

    private void GenerateTargets()
    {
        Transform t = transform;
        m_applied = Vector3.zero;
        switch (m_type + m_method)
        {
            case "moveto":
                if (m_args.Contains("path"))
                {
                    // Reads the path only as a Transform[]. iTween also accepts a Vector3[] path,
                    // which throws an invalid cast here.
                    m_path = MovePath(Positions((Transform[])m_args["path"]));
                    SpeedToTime(PathLength(m_path));
                    return;
                }
                m_from = m_isLocal ? t.localPosition : t.position;
                // Reads only the position key. iTween also accepts separate x, y and z keys; here
                // those leave position absent, so the cast throws.
                m_to = m_args["position"] is Transform ? ((Transform)m_args["position"]).position : (Vector3)m_args["position"];
                break;
            case "rotateto":
                m_from = m_isLocal ? t.localEulerAngles : t.eulerAngles;
                // As with position, only a Vector3 rotation is read. iTween also takes a Transform
                // or single-axis x, y and z keys.
                Vector3 rotation = (Vector3)m_args["rotation"];
                m_to = new Vector3(Clerp(m_from.x, rotation.x), Clerp(m_from.y, rotation.y), Clerp(m_from.z, rotation.z));
                break;
            case "rotateby":
                m_from = Vector3.zero;
                m_to = (Vector3)m_args["amount"] * 360f;
                break;
            case "scaleto":
                m_from = t.localScale;
                // Only a Vector3 scale is read. iTween also takes a Transform or single-axis x, y
                // and z keys.
                m_to = (Vector3)m_args["scale"];
                break;
            case "punchscale":
                m_from = t.localScale;
                m_to = (Vector3)m_args["amount"];
                return;
            case "punchposition":
            case "punchrotation":
                m_to = (Vector3)m_args["amount"];
                return;
            case "valuefloat":
                m_from = new Vector3((float)m_args["from"], 0f, 0f);
                m_to = new Vector3((float)m_args["to"], 0f, 0f);
                break;
        }
        SpeedToTime(Vector3.Distance(m_from, m_to));
    }

    private void SpeedToTime(float distance)
    {
        if (m_args.Contains("speed"))
        {
            m_time = Math.Abs(distance / (float)m_args["speed"]);
        }
    }

    private void Apply()
    {
        Transform t = transform;
        float eased = m_ease(m_percentage);
        Vector3 current = m_from + (m_to - m_from) * eased;
        switch (m_path != null ? "movepath" : m_type + m_method)
        {
            case "moveto":
                if (m_isLocal)
                {
                    t.localPosition = current;
                }
                else
                {
                    t.position = current;
                }
                break;
            case "movepath":
                Vector3 point = Interp(m_path, Mathf.Clamp01(eased));
                if (m_isLocal)
                {
                    t.localPosition = point;
                }
                else
                {
                    t.position = point;
                }
                if (m_args.Contains("orienttopath") && (bool)m_args["orienttopath"])
                {
                    // The look-ahead is fixed at 0.05 of the tween and the object turns at once.
                    // iTween takes the look-ahead from a lookahead key and turns the object
                    // gradually through its look update.
                    Vector3 ahead = Interp(m_path, Mathf.Clamp01(m_ease(Mathf.Min(1f, m_percentage + LookAhead)))) - t.position;
                    if (ahead != Vector3.zero)
                    {
                        t.rotation = Quaternion.LookRotation(ahead);
                    }
                }
                break;
            case "rotateto":
                if (m_isLocal)
                {
                    t.localEulerAngles = current;
                }
                else
                {
                    t.eulerAngles = current;
                }
                break;
            case "rotateby":
                t.Rotate(current - m_applied);
                m_applied = current;
                break;
            case "scaleto":
                t.localScale = current;
                break;
            case "punchscale":
                t.localScale = m_from + m_to * Punch(m_percentage);
                break;
            case "punchposition":
                t.Translate(m_to * Punch(m_percentage) - m_applied);
                m_applied = m_to * Punch(m_percentage);
                break;
            case "punchrotation":
                t.Rotate(m_to * Punch(m_percentage) - m_applied);
                m_applied = m_to * Punch(m_percentage);
                break;
            case "valuefloat":
                m_value = m_percentage == 1f ? m_to.x : current.x;
                break;
        }
    }

    private void CallBack(string callbackType)
    {
        string message = m_args[callbackType] as string;
        if (message == null)
        {
            return;
        }
        GameObject target = m_args.Contains(callbackType + "target") ? (GameObject)m_args[callbackType + "target"] : gameObject;
        if (target == null)
        {
            return;
        }
        object param = m_type == "value" && callbackType == "onupdate" ? m_value : m_args[callbackType + "params"];
        target.SendMessage(message, param, SendMessageOptions.DontRequireReceiver);
    }

    private static T ParseEnum<T>(object value)
    {
        return value is string ? (T)Enum.Parse(typeof(T), (string)value, true) : (T)value;
    }

    private static float Clerp(float start, float end)
    {
        if (end - start < -180f)
        {
            return end + 360f;
        }
        return end - start > 180f ? end - 360f : end;
    }

    private static float Punch(float value)
    {
        if (value <= 0f || value >= 1f)
        {
            return 0f;
        }
        return Mathf.Pow(2f, -10f * value) * Mathf.Sin(value * 2f * Mathf.PI / 0.3f);
    }

    private static float OutBounce(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    // iTween's (Penner's) curves: each family's ease-in curve, mirrored for easeOut and joined for easeInOut.
    private static Func<float, float> Easing(EaseType easeType)
    {
        string name = easeType.ToString();
        Func<float, float> easeIn;
        switch (name.Replace("easeInOut", "").Replace("easeIn", "").Replace("easeOut", ""))
        {
            case "Quad": easeIn = t => t * t; break;
            case "Cubic": easeIn = t => t * t * t; break;
            case "Quart": easeIn = t => t * t * t * t; break;
            case "Quint": easeIn = t => t * t * t * t * t; break;
            case "Sine": easeIn = t => 1f - Mathf.Cos(t * Mathf.PI / 2f); break;
            case "Expo": easeIn = t => Mathf.Pow(2f, 10f * (t - 1f)); break;
            case "Circ": easeIn = t => 1f - Mathf.Sqrt(1f - t * t); break;
            case "Back": easeIn = t => t * t * (2.70158f * t - 1.70158f); break;
            case "Bounce": easeIn = t => 1f - OutBounce(1f - t); break;
            case "Elastic": easeIn = t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f); break;
            case "spring": return t => (Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - Mathf.Clamp01(t), 2.2f) + Mathf.Clamp01(t)) * (1f + 1.2f * (1f - Mathf.Clamp01(t)));
            default: return t => t;
        }
        if (name.StartsWith("easeInOut"))
        {
            return t => t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
        }
        return name.StartsWith("easeIn") ? easeIn : t => 1f - easeIn(1f - t);
    }

    private static Vector3[] Positions(Transform[] path)
    {
        return Array.ConvertAll(path, p => p.position);
    }

    // The points to pass: the supplied path, after the object's own position unless movetopath is false.
    private Vector3[] MovePath(Vector3[] supplied)
    {
        Vector3 start = m_isLocal ? transform.localPosition : transform.position;
        if (start == supplied[0] || (m_args.Contains("movetopath") && !(bool)m_args["movetopath"]))
        {
            return ControlPoints(supplied);
        }
        Vector3[] points = new Vector3[supplied.Length + 1];
        points[0] = start;
        Array.Copy(supplied, 0, points, 1, supplied.Length);
        return ControlPoints(points);
    }

    private static Vector3[] ControlPoints(Vector3[] path)
    {
        Vector3[] pts = new Vector3[path.Length + 2];
        Array.Copy(path, 0, pts, 1, path.Length);
        int last = pts.Length - 1;
        pts[0] = pts[1] + (pts[1] - pts[2]);
        pts[last] = pts[last - 1] + (pts[last - 1] - pts[last - 2]);
        if (pts[1] == pts[last - 1])
        {
            pts[0] = pts[last - 2];
            pts[last] = pts[2];
        }
        return pts;
    }

    // iTween's Catmull-Rom interpolation through the control points.
    private static Vector3 Interp(Vector3[] pts, float t)
    {
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    private static float PathLength(Vector3[] pts)
    {
        float length = 0f;
        int steps = pts.Length * 20;
        Vector3 previous = Interp(pts, 0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 current = Interp(pts, (float)i / steps);
            length += Vector3.Distance(previous, current);
            previous = current;
        }
        return length;
    }
}
