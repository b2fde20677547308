using UnityEngine;
using System.Collections;
using System;

public class HelpingHand : MonoBehaviour 
{
    public GameObject HandObject;
    public float PauseBetweenTouches = 0.5f;

    bool m_autoVisibility = true;
    bool m_touchInProgress = false;

    static readonly string TapAnimation = "help-tap";
    static HelpingHand m_instance;
    public static HelpingHand I { get { return m_instance; } }
    public static bool Is { get { return m_instance != null; } }

    void Awake()
    {
        m_instance = this;
    }

    void Start()
    {
        // Note: By unclear reasons we have to start script (not necessary computing any code)
        // because any requests to get component from GameObject due StartAnimation
        // will be ignored and return NULL.
        HandObject.SetActive(true);
        // The object stays active so its components can be reached, but nothing is drawn until a
        // gesture or IsVisible turns the renderer on.
        HandObject.renderer.enabled = false;
    }

    public bool AutoVisibility
    {
        get { return m_autoVisibility; }
        set
        {
            if (m_autoVisibility != value)
            {
                m_autoVisibility = value;
                // When automatic hiding is turned off the sprite colour is reset to opaque white.
                if (!m_autoVisibility)
                    HandObject.GetComponent<exSprite>().color = Color.white;
            }
        }
    }

    public bool IsVisible
    {
        get { return HandObject.renderer.enabled; }
        set 
        { 
            // Explicit visibility takes over from automatic hiding, so the end of
            // ShowTouch_Routine no longer hides the hand.
            AutoVisibility = false; 
            SetVisibility(value);
        }
    }

    void SetVisibility(bool value)
    {
        this.HandObject.renderer.enabled = value;

        // Stops any running touch routine and clears m_touchInProgress directly rather than
        // relying on that routine. Later ShowTouch calls can then pass PrepareAnimation.
        StopAllCoroutines();
        HandObject.GetComponent<exSprite>().color = Color.white;
        var anim = HandObject.GetComponent<exSpriteAnimation>();
        anim.SetFrame(anim.animations[0].name, 0);
        anim.Stop();

        m_touchInProgress = false;
    }

    public Vector2 ScreenPosition
    {
        get { return Vector2.zero ; }
        set 
        {
            var cam = Camera.main;
            // Places the hand at the given screen point, just beyond the camera's near plane.
            transform.position = cam.ScreenToWorldPoint(new Vector3(value.x, value.y, cam.near + 0.01f));
        }
    }

    // -------------------------------------------------------------------------------
    bool PrepareAnimation()
    {
        // Returns false when a gesture is already running or the component is disabled, so
        // ShowTouch ignores overlapping requests instead of queuing them.
        if (m_touchInProgress || !this.enabled)
            return false;

        var cam = Camera.main;

        var pos = transform.position;
        // Only z is changed: the hand keeps its x/y and is put 0.1 units beyond the near clip
        // plane along the camera's forward axis.
        pos.z = (cam.transform.position + cam.transform.forward * (cam.nearClipPlane + 0.1f)).z;
        transform.position = pos;
        return true;
    }

    // -------------------------------------------------------------------------------
    public void ShowTouchDown(Action callback)
    {

    }

    // -------------------------------------------------------------------------------
    public void ShowTouchUp(Action callback)
    {
    }

    // -------------------------------------------------------------------------------
    public void ShowTouch(int count, Action callback)
    {
        if (PrepareAnimation())
        {
            // Set before the coroutine starts so a second ShowTouch in the same frame is rejected.
            m_touchInProgress = true;
            StartCoroutine(ShowTouch_Routine(count, callback));
        }
    }

    // -------------------------------------------------------------------------------
    public void Break()
    {
        if (IsVisible)
            SetVisibility(false);
    }

    // -------------------------------------------------------------------------------
    exSpriteAnimClip GetClip(string name)
    {
        return HandObject.GetComponent<exSpriteAnimation>().animations.Find((clip) => clip.name == name);
    }

    IEnumerator ShowTouch_Routine(int count, Action callback)
    {
        var anim = HandObject.GetComponent<exSpriteAnimation>();
        var clip = anim.GetClip("pressed");

        try
        {
            // Each tap replays "pressed" from frame 0, waits for it to finish, then waits
            // PauseBetweenTouches. With count 2 and a pause of 0.5, the callback runs about a
            // second plus two clip lengths later. With count 0 the callback runs at once.
            for (int i = 0; i < count; ++i)
            {
                anim.SetFrame(clip.name, 0);
                anim.Play(clip.name);
                while (anim.IsPlaying("pressed"))
                    yield return null;

                if (PauseBetweenTouches > 0)
                    yield return new WaitForSeconds(PauseBetweenTouches);
            }

            if (callback != null)
                callback();
        }
        finally
        {
            // changing back
            m_touchInProgress = false;
            // The flag is cleared in finally so it is reset even when the routine exits early.
            if (m_autoVisibility)
                this.HandObject.renderer.enabled = false;
        }
    }

    IEnumerator WaitSpriteAnimation_Routine(exSpriteAnimation anim)
    {
        while (anim.IsPlaying(string.Empty))
            yield return null;
    }

    IEnumerator ChangeSpriteColor_Routine(exSprite sprite, Color targetColor, float time)
    {
        float t = time;
        var startColor = sprite.color;
        do
        {
            yield return null;
            t -= Time.deltaTime;
            if (t < 0f)
                t = 0f;

            // For example, with time 0.5 and 0.1 seconds gone, t is 0.4 and portion is 0.2; t is
            // clamped to 0 so the last frame lands exactly on targetColor.
            float portion = 1f - t / time; // returns 0 at start and 1 at the end
            sprite.color = Color.Lerp(startColor, targetColor, portion);
        }
        while (t > 0);
    }

    void LateUpdate()
    {
        var pos = transform.position;

        var cam = Camera.main;
        // Re-applied every frame, 0.001 units past the near plane, so the hand stays in front of
        // other content as the camera moves.
        pos.z = (cam.transform.position + cam.transform.forward * (cam.nearClipPlane + 0.001f)).z;
        transform.position = pos;
    }
}
