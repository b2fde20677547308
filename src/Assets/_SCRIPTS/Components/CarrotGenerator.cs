/*
 * Spawns carrots on the user triggers of a SmoothMoves animation and reuses spent ones from a
 * stack. Once the teller is done, it records a start time and raises OnGenerate two seconds later.
 * Update then drives the generate clip's speed from a curve. Each trigger takes a pooled carrot or
 * instantiates a new one, then shoots it in a random direction between the two edge points.
 * RecycleCarrot deactivates a carrot and pushes it back for reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;

[ComponentDescriptionAttribute(Name="Carrot Generator", WorkingScene="scene-08")]
public class CarrotGenerator : ComponentBase
{

    #region dummies
    public GameObject Carrot;
	public AnimationClip GenerateClip;
	public AnimationCurve SpeedChange;
	public float TimeChange;
	public Transform StartPoint;
	public Transform LeftPoint;
	public Transform RightPoint;
    #endregion
    
	/// <summary>
	/// Zero until the teller is done; Update changes nothing before then.
	/// </summary>
	private float m_startTime;
    private SmoothMoves.AnimationStateSM m_animState;
	private Stack<GameObject> m_carrotsStack = new Stack<GameObject>();

    #region events
    public EventPoint OnIdle = new EventPoint();
    public EventPoint OnGenerate = new EventPoint();
	public EventPoint OnThrow = new EventPoint();
    #endregion

    private void Start()
    {
		SmoothMoves.BoneAnimation boneAnimation = this.GetComponent<SmoothMoves.BoneAnimation>();
        m_animState = boneAnimation[this.GenerateClip.name];
		boneAnimation.RegisterUserTriggerDelegate(new UserTriggerDelegate(Generate));
    }

    [GEvents.EventHandler]
    private void OnTellerDone(Page.StartTellerIsDone ev)
    {
        m_startTime = Time.time;
        Utils.DoWithDelay(this, 2f, () => { OnGenerate.Raise(gameObject); });
    }

	private void Update()
	{
		if (m_startTime > 0f)
		{
			// Example: with TimeChange 10 and 5 s elapsed, the curve is read at 0.5. After 10 s it
			// stays at 1.
			m_animState.normalizedSpeed = SpeedChange.Evaluate(Mathf.Clamp01((Time.time - m_startTime) / TimeChange));
		}
	}

    private void Generate(SmoothMoves.UserTriggerEvent ev)
    {
        GameObject carrot = null;
        if (m_carrotsStack.Count == 0)
        {
            carrot = (GameObject)Instantiate(Carrot, this.StartPoint.position, Quaternion.identity);
            carrot.GetComponent<CarrotLogic>().SetGenerator(this);
        }
        else
        {
            // The last recycled carrot is reused. It is reset, moved back to the start point and
            // reactivated before it is shot.
            carrot = m_carrotsStack.Pop();
            carrot.GetComponent<CarrotLogic>().Reset();
            carrot.transform.position = this.StartPoint.position;
            carrot.SetActive(true);
        }
        
        Vector3 ls = LeftPoint.position - this.StartPoint.position;
        Vector3 rs = RightPoint.position - StartPoint.position;
        // The divided random value gives a blend factor from 0 to 1, where 0 aims along the left
        // edge and 1 along the right. The vector is not normalized, so its length varies with the
        // blend.
        carrot.SendMessage("Shoot", Vector3.Lerp(ls, rs, Random.Range(0f, 100f) / 100f));

		OnThrow.Raise(this.gameObject);
    }


    /// <summary>
    /// Deactivates the carrot and puts it back at the start, so the next Generate can pop it
    /// instead of instantiating.
    /// </summary>
    public void RecycleCarrot(GameObject carrot)
    {
        carrot.SetActive(false);
        carrot.transform.position = StartPoint.position;
        m_carrotsStack.Push(carrot);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(StartPoint.position, LeftPoint.position);
        Gizmos.DrawLine(StartPoint.position, RightPoint.position);
    }

    [GEvents.EventHandler]
    private void OnProgressDone(ProgressTextHelper.ProgressDone ev)
    {
        OnIdle.Raise(this.gameObject);
    }
}
