/*
 * Moves an object that falls toward a target and is lifted by touches. After the teller is done
 * and a wait, it starts falling. Each touch tweens it up by ImpulseValue, capped at the upper
 * board, and the completed lift resumes the fall. A trigger hit stops the motion and raises
 * OnRestart, with extra events for "Respawn" and "Finish" tags, and locks touches. A RestartGame
 * event restores the stored transform and starts the wait again, and GameIsDone stops everything.
 */
using UnityEngine;
using System.Collections;

[UserComponent("ПАРАМЕТРЫ ЛОГИКИ КРАКОМОТА")]
[ComponentDescriptionAttribute(Name="Krakomot Logic", WorkingScene="scene-07")]
public class KrakomotLogic:ComponentBase
{
    #region events
    public EventPoint OnRestart = new EventPoint();
    public EventPoint OnCollision = new EventPoint();
    public EventPoint OnOutScreen = new EventPoint();
    public EventPoint OnTouch = new EventPoint();
    #endregion

    [UserProperty("Скорость падения")]
    public float GravitationSpeed;
    [UserProperty("Величина Импульса (значение по Y)")]
    public float ImpulseValue;
    [UserProperty("Скорость Импульса (значение по Y)")]
    public float ImpulseSpeed;
    [UserProperty("Время ожидания до начала работы логики")]
    public float WatingStartGameTime;
    
    #region dummies
    public Transform Dummy_TargetForFalling;
    public Transform Dummy_UpperBoard;
    #endregion

    /// <summary>
    /// Captured in Start and restored on restart.
    /// </summary>
    private Vector3 m_storePosition = Vector3.zero;
    private Vector3 m_storeScale = Vector3.zero;
    /// <summary>
    /// Set by the first trigger hit; touches and further triggers are ignored until OnRestartGame
    /// clears it.
    /// </summary>
    private bool m_collision = false;
    private bool m_startGame = false;

    private void Start()
    {
        m_storePosition = transform.position;
        m_storeScale = transform.localScale;
    }

    [GEvents.EventHandler]
    private void OnMashaHided(Page.StartTellerIsDone ev)
    {
        StartCoroutine(WaitForStartGame());
    }

    [GEvents.EventHandler]
    private void Touch(InputEvents.TouchBegan ev)
    {
        if (!m_startGame)
            return;
        if (m_collision)
            return;
        Vector3 target = transform.position;
        // Example: at y=3 with ImpulseValue 2 and the upper board at y=4, the target becomes 4.
        target.y += ImpulseValue;
        if (target.y > Dummy_UpperBoard.position.y)
        {
            target.y = Dummy_UpperBoard.position.y;
        }
        // The tween is speed-based, with the user speed scaled by a fixed factor, so the lift
        // takes longer the farther it goes. A new MoveTo replaces the fall in progress.
        iTween.MoveTo(gameObject, Utils.Hash("position", target, "speed", ImpulseSpeed * 1050f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnImpulseComplete","oncompletetarget", this.gameObject));
        OnTouch.Raise(this.gameObject);
    }

    private void OnImpulseComplete()
    {
        // Resumes falling from wherever the lift ended.
        iTween.MoveTo(gameObject, Utils.Hash("position", Dummy_TargetForFalling.position, "speed", GravitationSpeed * 1050f,"easetype", iTween.EaseType.easeInQuad,"oncomplete", "OnFallingComplete", "oncompletetarget", this.gameObject));
    }

    private IEnumerator WaitForStartGame()
    {
        yield return new WaitForSeconds(WatingStartGameTime);
        m_startGame = true;
        // Touches count only after this wait, so the first fall and input start together.
        iTween.MoveTo(gameObject, Utils.Hash("position", Dummy_TargetForFalling.position, "speed", GravitationSpeed * 1050f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnFallingComplete", "oncompletetarget", this.gameObject));
    }

    private void OnFallingComplete()
    {
        // Reaching the fall target raises both events but does not set m_collision.
        OnOutScreen.Raise(this.gameObject);
        OnRestart.Raise(this.gameObject);
    }
    
    private void OnTriggerEnter(Collider colliderInfo)
    {
        if (m_collision || !m_startGame)
            return;
        // Every trigger stops the motion, whatever its tag; only the raised events depend on the
        // tag.
        iTween.Stop(this.gameObject);
        if (colliderInfo.gameObject.tag == "Respawn")
        {
            iTween.PunchScale(this.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 1.0f);
            OnCollision.Raise(this.gameObject);
        }
        else if(colliderInfo.gameObject.tag == "Finish")
        {
            OnOutScreen.Raise(this.gameObject);        
        }
        OnRestart.Raise(this.gameObject);
        m_collision = true;
    }

    [GEvents.EventHandler]
    private void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        StopAllCoroutines(); // a start wait still pending
        iTween.Stop(this.gameObject);
        m_collision = false;
        m_startGame = false;
        transform.position = m_storePosition;
        // Rotation is zeroed and scale restored, which also clears any punch-scale effect left
        // from a collision.
        transform.eulerAngles = Vector3.zero;
        transform.localScale = m_storeScale;
        StartCoroutine(WaitForStartGame());
    }

    [GEvents.EventHandler]
    private void OnGameDone(Page.GameIsDone ev)
    {
        // Stops a pending start wait and the motion; with m_startGame false, touches and triggers
        // are ignored afterwards.
        StopAllCoroutines();
        iTween.Stop(this.gameObject);
        m_startGame = false;
    }

}
