/*
 * Scrolls the strip of other-game icons sideways in pages of four icon columns. Icon drags call
 * DragStart, UpdateDrag and DragEnd in that order. Dragging moves the strip within its limits
 * while a nested velocity tracker samples its x position each frame. On release, the strip is
 * thrown by that velocity and tweened onto the nearest column. The next and previous page calls
 * move by four columns. All positions are offsets from the starting x in steps of the host panel's
 * IconOffset, and Update keeps a fading scrollbar in step with the position.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIOtherGamesPanel : iTweenHelper
{
    public UIScrollBar Scrollbar;
    /// <summary>
    /// Local x at start; this is the rightmost scroll limit and the origin for every column
    /// position.
    /// </summary>
    private float m_initialPosition;
    private OtherGamesPanel2 m_hostPanel;
    private bool m_dragInProgress = false;
    private VelocityCalculator m_velocity = null;
    /// <summary>
    /// Last non-zero horizontal drag step, used for the direction when the measured velocity is
    /// zero.
    /// </summary>
    private float m_lastOffset = 0;
    private bool tweenIsProcessed;
    /// <summary>
    /// The running scrollbar fade is kept so a new fade can stop it; it runs on CoroutineHost, so
    /// StopAllCoroutines on this component does not cancel it.
    /// </summary>
    private System.Collections.IEnumerator m_scrollbarFade;

    void Start()
    {
        m_initialPosition = transform.localPosition.x;
        m_hostPanel = NGUITools.FindInParents<OtherGamesPanel2>(gameObject);
        Scrollbar.alpha = 0f;
        Scrollbar.value = 0f;
    }

    public void ResetPosition()
    {
        var p = transform.localPosition;
        p.x = m_initialPosition;
        transform.localPosition = p;
    }

    void ShowScrollbar(bool show)
    {
        float initialValue = Scrollbar.alpha;
        float endValue = show ? 1f : 0f;
        if (m_scrollbarFade != null)
        {
            Singleton<CoroutineHost>.Instance.StopCoroutine(m_scrollbarFade);
        }
        // Fades from the current alpha over 0.2 s, so reversing in the middle of a fade continues
        // from where it was.
        m_scrollbarFade = MotionHelper.ChangeLinear(initialValue, endValue, 0.2f, MotionHelper.GetRealtimeDelta(), a => Scrollbar.alpha = a);
        Singleton<CoroutineHost>.Instance.StartCoroutine(m_scrollbarFade);
    }

    public void DragStart()
    {
        StopAllCoroutines();
        m_dragInProgress = true;
        ShowScrollbar(true);

        //Scrollbar
        int pagesCount = Mathf.CeilToInt(m_hostPanel.IconsPerLine / (float)IconsPerPage);
        // The bar is one page long; for example, 7 columns per line give ceil(7 / 4) = 2 pages and
        // a bar size of 0.5.
        Scrollbar.barSize = 1f / pagesCount;

        //Velocity Calculator
        m_velocity = new VelocityCalculator(0.05f, transform.localPosition.x);
        // The velocity tracker and the last drag step start fresh for each drag; the tracker
        // samples every 0.05 s.
        m_lastOffset = 0;
    }

    public void UpdateDrag(Vector2 delta)
    {
        // A new drag step stops any snap or page tween still running.
        StopMotionIfExists();

        float maxPos = m_initialPosition;
        // The strip can move left by at most MaxIconIndex columns; for example, with 7 columns
        // that is 3 × IconOffset.
        float minPos = m_initialPosition - MaxIconIndex * m_hostPanel.IconOffset;

        float newX = Mathf.Clamp(transform.localPosition.x + delta.x, minPos, maxPos);
        transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);

        if (delta.x != 0)
        {
            m_lastOffset = delta.x;
        }
    }

    public void DragEnd()
    {
        m_dragInProgress = false;
        ShowScrollbar(false);

        float positionVelocity = m_velocity.GetVelocity();
        // With no measured velocity, the strip is nudged half a column in the last drag direction;
        // Mathf.Sign(0) is 1, so with no movement at all it nudges right.
        if (positionVelocity == 0)
        {
            positionVelocity = Mathf.Sign(m_lastOffset) * (m_hostPanel.IconOffset / 2f);
        }

        // Caps the velocity at ±1000 units per second.
        if (Mathf.Abs(positionVelocity) > 1000f)
        {
            positionVelocity = 1000 * Mathf.Sign(positionVelocity);
        }

        m_velocity = null;

        //Impulse
        float endPosition = positionVelocity * 0.3f;

        float maxPos = m_initialPosition;
        float minPos = m_initialPosition - MaxIconIndex * m_hostPanel.IconOffset;
        // The throw adds 0.3 s of travel; for example, −800 per second moves 240 units left before
        // clamping and snapping.
        float newX = Mathf.Clamp(transform.localPosition.x + endPosition, minPos, maxPos);
        // Passing the velocity makes a leftward throw round up to the next column.
        int index = GetNearestIconIndex(newX, positionVelocity);

        Vector3 newPosition = transform.localPosition;
        newPosition.x = GetIconPosition(index);
        iTween.MoveTo(gameObject, Utils.Hash(
            "position", newPosition,
            "time", 0.5f,
            "isLocal", true,
            "easetype", iTween.EaseType.easeOutCubic,
            "movetopath", false));
    }

    void ScrollToIconIndex(int iconIndex, iTween.EaseType easeType = iTween.EaseType.easeInOutCubic)
    {
        StopMotionIfExists();

        Vector3 newPosition = transform.localPosition;
        newPosition.x = GetIconPosition(iconIndex);

        float motionSpeedSlow = 20;
        float motionSpeedFast = 500;
        float maxDistance = 600;
        float distance = (transform.localPosition - newPosition).magnitude;
        if (distance > maxDistance)
        {
            distance = maxDistance;
        }
        // Speed grows with distance up to 600 units; for example, 300 units gives Lerp(20, 500,
        // 0.5) = 260.
        float speed = Mathf.Lerp(motionSpeedSlow, motionSpeedFast, distance / maxDistance);

        iTween.MoveTo(gameObject, Utils.Hash(
            "position", newPosition,
            "speed", speed,
            "isLocal", true,
            "easetype", easeType,
            "movetopath", false,
            "oncomplete", "OnTweenComplete",
            "oncompletetarget", gameObject));
    }

    /// <summary>
    /// iTween calls this when a page scroll finishes; the scrollbar stays visible if a drag has
    /// started in the meantime.
    /// </summary>
    private void OnTweenComplete()
    {
        if (!m_dragInProgress)
        {
            ShowScrollbar(false);
        }
    }

    void StopMotionIfExists()
    {
        iTween.Stop(gameObject);
    }

    private int IconsPerPage
    {
        get
        {
            return 4;
        }
    }

    private int MaxIconIndex
    {
        get
        {
            // Leftmost reachable column index; it is 0 when a whole line fits on one page.
            return Mathf.Max(0, m_hostPanel.IconsPerLine - IconsPerPage);
        }
    }

    public void ScrollToNextIconsPage()
    {
        int currentIconIndex = GetNearestIconIndex(transform.localPosition.x);
        // For example, at index 1 with MaxIconIndex 3, next goes to min(5, 3) = 3.
        int newIconIndex = Mathf.Min(currentIconIndex + IconsPerPage, MaxIconIndex);
        ScrollToIconIndex(newIconIndex, iTween.EaseType.easeOutCubic);
        ShowScrollbar(true);
    }

    public void ScrollToPrevIconsPage()
    {
        int currentIconIndex = GetNearestIconIndex(transform.localPosition.x);
        int newIconIndex = Mathf.Max(currentIconIndex - IconsPerPage, 0);
        ScrollToIconIndex(newIconIndex, iTween.EaseType.easeOutCubic);
        ShowScrollbar(true);
    }

    /// <summary>
    /// Truncates the column offset toward zero, and adds one more column only when moving left with
    /// more than 20 units past a column. For example, with IconOffset 170 and dx −200: the index is
    /// 1 and the rest is 30, so a negative velocity gives 2 before clamping.
    /// </summary>
    private int GetNearestIconIndex(float position, float velocity = 0f)
    {
        if (position > m_initialPosition)
        {
            return 0;
        }
        float dx = position - m_initialPosition;
        int index = (int)(dx / m_hostPanel.IconOffset);
        float rest = Mathf.Abs(dx - index * m_hostPanel.IconOffset);
        index = Mathf.Abs(index);

        if (velocity < 0 && rest > 20f)
        {
            index++;
        }

        index = Mathf.Clamp(index, 0, MaxIconIndex);
        return index;
    }

    private float GetIconPosition(int iconIndex)
    {
        return m_initialPosition - iconIndex * m_hostPanel.IconOffset;
    }

    void Update()
    {
        if (m_dragInProgress)
        {
            // The tracker exists only between DragStart and DragEnd, matching m_dragInProgress.
            m_velocity.Update(transform.localPosition.x);
        }

        if (Scrollbar.alpha > 0f)
        {
            //Scrollbar 
            float minPosition = -m_initialPosition;
            float maxPosition = MaxIconIndex * m_hostPanel.IconOffset;
            float currentPosition = Mathf.Clamp(Mathf.Abs(transform.localPosition.x), minPosition, maxPosition);
            // For example, with initial x 0 and MaxIconIndex 3 at IconOffset 170, x = −170 gives 1
            // − 340 / 510 ≈ 0.33.
            Scrollbar.value = maxPosition == minPosition ? 0f : 1 - Mathf.Abs(maxPosition - currentPosition) / Mathf.Abs(maxPosition - minPosition);
        }
    }

    /// <summary>
    /// Estimates scroll speed from position samples. Update adds one average velocity per interval
    /// of at least dt and drops entries older than 0.5 s. GetVelocity averages only the latest
    /// same-sign run of those entries.
    /// </summary>
    class VelocityCalculator
    {
        private float m_dt = 0f;
        private float m_previous = 0f;
        private float m_calculationPeriod;
        private float m_timer = 0f;
        private List<DistanceEntry> m_distances = new List<DistanceEntry>();

        class DistanceEntry
        {
            public float Timer;
            public float Velocity;
        }

        public VelocityCalculator(float dt, float current)
        {
            m_dt = dt;
            m_previous = current;

            m_calculationPeriod = 0.5f;
        }

        public void Update(float value)
        {
            // Intervals use scaled frame time, while entry ages use real time.
            m_timer += Time.deltaTime;
            if (m_timer >= m_dt)
            {
                m_distances.RemoveAll(d => Time.realtimeSinceStartup - d.Timer >= m_calculationPeriod);

                m_distances.Add(new DistanceEntry()
                {
                    Timer = Time.realtimeSinceStartup,
                    Velocity = (value - m_previous) / m_timer
                });

                m_previous = value;
                m_timer = 0f;
            }
        }

        public float GetVelocity()
        {
            m_distances.RemoveAll(d => Time.realtimeSinceStartup - d.Timer >= m_calculationPeriod);
            float accum = 0;
            float prev = 0;
            int counter = 0;
            m_distances
                .ForEach(d =>
                             {
                                 // A sign change restarts the average; for example, 100, 200, −50,
                                 // −150 gives −100. Because Mathf.Sign(0) is 1, a zero entry after
                                 // negative ones also restarts it, although zeros are never added.
                                 if (prev != 0 && Mathf.Sign(d.Velocity) != Mathf.Sign(prev))
                                 {
                                     counter = 0;
                                     accum = 0;
                                 }

                                 if (d.Velocity != 0)
                                 {
                                     accum += d.Velocity;
                                     counter++;
                                     prev = d.Velocity;
                                 }
                             });

            return counter != 0 ? accum / counter : 0f;
        }
    }
}
