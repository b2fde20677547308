/*
 * While IsEnabled is set and a HelpingHand exists, makes the hand mirror real touches. A touch
 * begin shows it at the touch and plays one tap, moves follow the touch position, and a touch end
 * hides it. Because IsVisible is set directly, automatic hiding is switched off.
 */
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class HelpingHandInput : MonoBehaviour
{
    public bool IsEnabled = false;
    bool m_canMove = false;

    [GEvents.EventHandler]
    void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        if (!HelpingHand.Is || !IsEnabled)
            return;
        
        m_canMove = false;
        HelpingHand.I.IsVisible = true;
        HelpingHand.I.ScreenPosition = new Vector3(ev.Position.x, ev.Position.y, 0);
        HelpingHand.I.ShowTouch(1, () => m_canMove = true);
    }

    [GEvents.EventHandler]
    void HandleTouchUpdated(InputEvents.TouchUpdated ev)
    {
        if (!HelpingHand.Is || !IsEnabled)
            return;
        
        HelpingHand.I.ScreenPosition = new Vector3(ev.Position.x, ev.Position.y, 0);
    }

    [GEvents.EventHandler]
    void HandleTouchEnded(InputEvents.TouchEnded ev)
    {
        if (!HelpingHand.Is || !IsEnabled)
            return;
        
        HelpingHand.I.IsVisible = false;
    }
}
