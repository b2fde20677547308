/*
 * Drags this object sideways under the player's finger, between two boundary transforms. Start
 * makes a touch on the object send "Touch", which sets the grab flag. Each touch start records an
 * offset, touch updates move only x while grabbed, and touch end releases the object. The collider
 * is switched on once the teller is done and off once progress is done, and TriggerEnter raises
 * OnProgress.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name="Bucket Logic", WorkingScene="scene-08")]
public class BucketLogic : ComponentBase
{
    
    #region dummies
	public Transform LeftBoard;
    public Transform RightBoard; 
    #endregion

    #region cache
    /// <summary>
    /// Set by the touch component's "Touch" message and cleared on every touch end; touch updates
    /// do nothing while it is false.
    /// </summary>
    private bool m_Grab;
    /// <summary>
    /// Horizontal offset from the touch point to the object, recorded on every touch start, so
    /// dragging keeps that offset instead of snapping the object to the finger.
    /// </summary>
    private float m_Delta;
    #endregion

    #region events
	public EventPoint OnProgress = new EventPoint();
    #endregion

    private void Start()
    {
		CTouchable touchable = gameObject.AddComponent<CTouchable>();
		
		// The action is attached to OnTouch, so touching sends "Touch" to this object;
		// RequireReceiver makes Unity log an error if nothing here handles it.
		ActionUnityMessage messageOnTouch = gameObject.AddComponent<ActionUnityMessage>();
		messageOnTouch.MethodName = "Touch";
		messageOnTouch.TargetObject = gameObject;
		messageOnTouch.Options = SendMessageOptions.RequireReceiver;
		
		touchable.OnTouch.AttachedActions.Add(messageOnTouch);
    }
    
	private void Touch()
	{
		m_Grab = true;
	}
	
    [GEvents.EventHandler]
    private void OnTellerDone(Page.StartTellerIsDone ev)
    {
        collider.enabled = true;
    }

    [GEvents.EventHandler]
    private void OnTouchBegan(InputEvents.TouchBegan ev)
    {
		// Example: the object is at x=2 and the touch is at world x=1.5, so the delta is 0.5.
		// Moving the finger to x=3 then puts the object at 3.5, before clamping.
		m_Delta = (transform.position.x - Camera.main.ScreenToWorldPoint(ev.Position).x);
    }

    [GEvents.EventHandler]
    private void OnTouchUpdate(InputEvents.TouchUpdated ev)
    {
        if (!m_Grab)
			return;
        Vector3 newPos = Camera.main.ScreenToWorldPoint(ev.Position);
        // The result stays within the LeftBoard and RightBoard x values, which assumes LeftBoard
        // lies to the left. Y and z keep the object's own values.
        newPos.x = Mathf.Clamp((newPos.x + m_Delta), this.LeftBoard.position.x, this.RightBoard.position.x);
        Vector3 position = this.transform.position; 
        position.x = newPos.x;
        position.y = this.transform.position.y;
        position.z = this.transform.position.z;
        this.transform.position = position;
    }
    
    [GEvents.EventHandler]
    private void OnTouchEnd(InputEvents.TouchEnded ev)
    {
		m_Grab = false;
    }

    private void TriggerEnter()
    {
		OnProgress.Raise(this.gameObject);
    }

    [GEvents.EventHandler]
    private void OnProgressDone(ProgressTextHelper.ProgressDone ev)
    {
        collider.enabled = false;
    }
	
}
