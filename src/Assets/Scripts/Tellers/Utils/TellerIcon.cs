/*
 * A tappable storyteller icon: while enabled, a touch raises a Switch tale event through GEvents,
 * and it reacts to broadcast IconAction and EnableIcon events. IconAction makes it punch its scale
 * (Good) or rotation (Wrong) with iTween, optionally with a sound. EnableIcon greys the sprite out
 * and blocks both the tap and the reactions. The nested event classes give callers one-line static
 * helpers, such as IconAction.Good() or EnableIcon.Call(false), that fill in the event data and
 * dispatch it.
 */
using static Page;
using System;
using System.Diagnostics;
using UnityEngine;

[AcquireInputEvents, RequireComponent(typeof(AutoSubscriber))]
public class TellerIcon : MonoBehaviour
{
    public SoundSource2 SoundGood;
    public SoundSource2 SoundWrong;

    /// <summary>
    /// Local x/y scale captured in Awake, before any punch tween can distort it, so callers can
    /// read the resting size.
    /// </summary>
    Vector2 m_initialSize = Vector2.zero;
    bool m_isEnabled = true;

    // -------------------------------------------------------------------------------
    void Awake()
    {
        m_initialSize = transform.localScale.V2FromV3();
        Utils.SetupDefaultCollider(gameObject);
    }

    // -------------------------------------------------------------------------------
    public bool IsEnabled
    {
        get { return m_isEnabled; }
        set 
        {
            m_isEnabled = value;

            // The tint is only applied when an exSprite is present; without one the flag still
            // changes and still gates input and reactions.
            gameObject.SafeAccessComponent<exSprite>((sprite) =>
            {
                // Disabled icons get a mid-grey, slightly transparent tint; white restores the
                // sprite's own colours.
                sprite.color = !m_isEnabled ? new Color(0.6f, 0.6f, 0.6f, 0.95f) : Color.white; 
            });
        }
    }

    public Vector2 InitialSize
    {
        get { return m_initialSize; }
    }

    // -------------------------------------------------------------------------------
    private void Touched()
    {
        // A disabled icon swallows the touch, so no Switch event is raised.
        if (m_isEnabled)
        {
            var taleEvent = new TellerControl.TaleEvent();
            taleEvent.Event = TellerControl.TaleEventType.Switch;
            GEvents.ActionEvent<TellerControl.TaleEvent>.Call(taleEvent);
        }
    }

    // -------------------------------------------------------------------------------
    [GEvents.EventHandler]
    void HandleIconAction(IconAction ev)
    {
        // Ignoring the action while any iTween runs on this object keeps punches from stacking,
        // since a new punch would start from an already offset scale or rotation.
        if (iTween.Count(this.gameObject) > 0 || !m_isEnabled)
            return;

        switch (ev.Action)
        {
            case IconActionType.Good:
            {
                // The punch amount is half the current scale on x and y; for example a scale of
                // (2, 2) gives an amount of (1, 1, 1).
                var punchAmount = new Vector3(transform.localScale.x * 0.5f, transform.localScale.y * 0.5f, 1f);
                iTween.PunchScale(this.gameObject, Utils.Hash("amount", punchAmount, "time", 1.5f, "easetype", iTween.EaseType.easeOutElastic));

                if (ev.PlaySound)
                    SoundGood.Play();
            }
            break;

            case IconActionType.Wrong:
            {
                // Punches the rotation by 50 degrees around z and lets it settle elastically over
                // 1.5 seconds.
                iTween.PunchRotation(this.gameObject, Utils.Hash("amount", new Vector3(0f, 0f, 50f), "time", 1.5f, "easetype", iTween.EaseType.easeOutElastic));

                if (ev.PlaySound)
                    SoundWrong.Play();
            }
            break;
        }
    }

    // -------------------------------------------------------------------------------
    [GEvents.EventHandler]
    void HandleEnableIcon(EnableIcon ev)
    {
        IsEnabled = ev.Enable;
    }

    // -------------------------------------------------------------------------------
    public enum IconActionType
    {
        Good,
        Wrong,
    }
   
    // -------------------------------------------------------------------------------
    public class IconAction : GEvents.ActionEvent<IconAction>
    {
        public IconActionType Action;
        /// <summary>
        /// Defaults to true, so the static helpers always request the sound; set it to false on a
        /// hand-built event to animate silently.
        /// </summary>
        public bool PlaySound = true;

        /// <summary>
        /// Builds the event and dispatches it through the inherited static Call, so every
        /// subscribed icon handles it.
        /// </summary>
        public static void Call(IconActionType iconAction)
        {
            var iconActionData = new IconAction();
            iconActionData.Action = iconAction;
            Call(iconActionData);
        }

        public static void Good()
        {
            Call(IconActionType.Good);
        }

        public static void Wrong()
        {
            Call(IconActionType.Wrong);
        }
    }

    // -------------------------------------------------------------------------------
    public class EnableIcon : GEvents.ActionEvent<EnableIcon>
    {
        public bool Enable;

        /// <summary>
        /// Dispatches an EnableIcon event; each icon that receives it sets IsEnabled to the given
        /// value.
        /// </summary>
        public static void Call(bool enableIcon)
        {
            var data = new EnableIcon();
            data.Enable = enableIcon;
            Call(data);
        }
    }
}
