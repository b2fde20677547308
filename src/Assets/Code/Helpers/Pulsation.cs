/*
 * Repeatedly scales the object up and then down around the scale it had at Awake. Each ScaleTo
 * completion starts the opposite tween while m_isStarted is set. StopPulsation clears the flag and
 * stops the object's iTween tweens, leaving the scale wherever it was.
 */
using UnityEngine;

public class Pulsation : iTweenHelper
{
    public bool AutoStart;
	public Vector3 ScaleUp = new Vector3(1.1f, 1.1f, 1.0f);
    public Vector3 ScaleDown = new Vector3(0.9f, 0.9f, 1.0f);
	public float ScaleUpTime = 0.25f;
	public float ScaleDownTime = 0.25f;
	
	private Vector3 m_initialScale;
	
	private bool m_isStarted = false;
	
	// Use this for initialization
	void Awake () 
	{
		// Captured before any tween runs, so every target is computed from this base and repeated
		// cycles do not compound.
		m_initialScale = this.transform.localScale;
	}
	
	void Start()
	{
        if(AutoStart)
            StartPulsation();
	}
	
	void DoScaleUp()
	{
		var currentScale = MathUtils.Mul(m_initialScale, ScaleUp);
		var tweenData = new TweenData();
		tweenData.Time = ScaleUpTime;
		ScaleTo(currentScale, tweenData, () => 
		{
			// Checking the flag in the callback breaks the up/down chain after StopPulsation, even
			// if a tween still completes.
			if(m_isStarted)
				DoScaleDown();
		});
	}
	
	void DoScaleDown()
	{
		var currentScale = MathUtils.Mul(m_initialScale, ScaleDown);
		var tweenData = new TweenData();
		tweenData.Time = ScaleDownTime;
		ScaleTo(currentScale, tweenData, () => 
		{
			if(m_isStarted)
				DoScaleUp();
		});
	}
	
    public void StartPulsation()
	{
		m_isStarted = true;
		DoScaleUp();
	}
	
    public void StopPulsation()
	{
		m_isStarted = false;
		// iTween.Stop halts every tween on this GameObject, not only the pulsation.
		iTween.Stop(this.gameObject);
	}
}
