/*
 * Drives the character's jump and collision. A jump runs as two chained iTween moves: up to
 * JumpTarget with ease-out, then back to the stored start with ease-in. m_jumping blocks new jumps
 * until the landing callback. TriggerEnter either starts a collision spin or, once StopGame has
 * set auto-jump, makes the character jump by itself. A RestartGame event stops its tweens, resets
 * its pose and clears all three flags.
 */
using System;
using UnityEngine;

using Action = System.Action;

[ComponentDescription(Name = "Personage Logic")]
public class CPersonageLogic : ComponentBase
{
    public GameObject Personage;
    public Transform JumpTarget;
    public float JumpTime;
    public float CollisionTime;

    bool m_jumping;
    /// <summary>
    /// Set on the first collision and cleared only by RestartGame, so after a collision touches and
    /// triggers are ignored.
    /// </summary>
    bool m_colliding;
    public int RotateDirection = -1;

    Vector3 m_storePosition = Vector3.zero;

    public EventPoint OnJumpStart = new EventPoint();
    public EventPoint OnLandingAfterJump = new EventPoint();
    public EventPoint OnCollision = new EventPoint();
    public EventPoint OnRestart = new EventPoint();

    bool m_autoJump;

	void Start()
	{
        // Captured once, so the personage must stand at its resting point at Start; every landing
        // and restart returns here.
        m_storePosition = Personage.transform.position;
	}

    void StopGame()
    {
        m_autoJump = true;
    }

	[GEvents.EventHandler]
    void OnTouchBegan(InputEvents.TouchBegan ev)
    {
        // In auto-jump mode touches are ignored, and jumps come only from TriggerEnter.
        if (m_jumping || m_colliding || m_autoJump)
        {
            return;
        }

        m_jumping = true;
        OnJumpStart.Raise(gameObject);

        iTween.MoveTo(Personage, Utils.Hash("position", JumpTarget.position, "time", JumpTime, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnJumpUpperComplete", "force_ignore_physics", true, "oncompletetarget", gameObject));
    }

    void OnJumpUpperComplete()
    {
        iTween.MoveTo(Personage, Utils.Hash("position", m_storePosition, "time", JumpTime, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLandingComplete", "force_ignore_physics", true, "oncompletetarget", gameObject));
    }

    void OnLandingComplete()
    {
        OnLandingAfterJump.Raise(gameObject);
        m_jumping = false;
    }

    void TriggerEnter()
    {
        if (m_jumping || m_colliding)
        {
            return;
        }

        if (!m_autoJump)
        {
            OnCollision.Raise(gameObject);
            // iTween RotateBy counts the amount in full turns, so the default -1 gives one full
            // turn about Z over CollisionTime.
            iTween.RotateBy(Personage, Utils.Hash("amount", RotateDirection * Vector3.forward, "time", CollisionTime, "easetype", iTween.EaseType.linear));
            m_colliding = true;
        }
        else
        {
            // Auto mode jumps over the obstacle instead of colliding, using the same two-stage
            // jump as a touch.
            m_jumping = true;
            OnJumpStart.Raise(gameObject);

            iTween.MoveTo(Personage, Utils.Hash("position", JumpTarget.position, "time", JumpTime, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnJumpUpperComplete", "force_ignore_physics", true, "oncompletetarget", gameObject));
        }
    }

    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        // Stopping the tweens first keeps a running jump from calling OnLandingComplete and moving
        // the personage after the reset.
        iTween.Stop(Personage);
        Personage.transform.eulerAngles = Vector3.zero;
        Personage.transform.position = m_storePosition;
        
        m_jumping = false;
        m_colliding = false;
        m_autoJump = false;
        OnRestart.Raise(gameObject);
    }
}
