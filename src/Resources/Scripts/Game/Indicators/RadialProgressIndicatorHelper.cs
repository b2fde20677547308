using UnityEngine;
using System;

/// <summary>
/// Radial progress indicator helper.
/// </summary>
public class RadialProgressIndicatorHelper : ComponentBase
{
	/// <summary>
	/// The progress time.
	/// </summary>
	public float ProgressTime = 5.0f;
	
	/// <summary>
	/// The reset progress time.
	/// </summary>
	public float ResetProgressTime = 0.5f;

	/// <summary>
	/// The need reset.
	/// </summary>
	public bool NeedReset = true;

	/// <summary>
	/// The indicator.
	/// </summary>
	public RadialProgressIndicator Indicator;
	
	/// <summary>
	/// The step sound.
	/// </summary>
	public SoundSource2 StepSound;

	/// <summary>
	/// The message to send on indicator progess done
	/// </summary>
	public string NotificationMessage = "ProgressDone";
	
	/// <summary>
	/// Notification receiver object
	/// </summary>
	public GameObject NotificationObject;

    /// <summary>
    /// Occurs on done.
    /// </summary>
    public EventPoint OnDone = new EventPoint();

    /// <summary>
    /// Occurs when progress done.
    /// </summary>
    public event Action ProgressDone;
		
	/// <summary>
	/// The helper.
	/// </summary>
	private RadialProgressIndicator.IndicatorProgressHelper m_helper;

	/// <summary>
	/// Gets the helper.
	/// </summary>
	/// <value>The helper.</value>
	private RadialProgressIndicator.IndicatorProgressHelper Helper
	{
		get 
		{
			// Built on first access, and copies the inspector values only then; later edits to
			// ProgressTime, ResetProgressTime, NeedReset or StepSound on this component do not
			// reach the helper. The first access must come after the indicator's Awake, because
			// SetIndicator captures its Controller.
			if (m_helper == null)
			{
				m_helper = new RadialProgressIndicator.IndicatorProgressHelper();
				if (Indicator == null)
				{
					Indicator = gameObject.GetComponent<RadialProgressIndicator>();
				}
				if (Indicator != null) 
				{
					m_helper.SetIndicator(Indicator);
				}
				m_helper.StepSound = StepSound;
				m_helper.ProgressTime = ProgressTime;
				m_helper.ResetProgressTime = ResetProgressTime;
				m_helper.NeedReset = NeedReset;
				// On completion the C# event runs first, then OnDone, then the optional
				// SendMessage. That SendMessage requires a receiver, so NotificationObject needs a
				// method with that name.
				m_helper.ProgressDone += () => 
				{
                    if (ProgressDone != null)
                    {
                        ProgressDone();
                    }
                    
					OnDone.Raise(gameObject);
					if (NotificationObject != null &&
					    !string.IsNullOrEmpty(NotificationMessage))
					{
			            NotificationObject.SendMessage(NotificationMessage);
					}
				};
			}
			return m_helper;
		}
	}

	/// <summary>
	/// Starts the progress.
	/// </summary>
	public void StartProgress()
	{
	    Helper.StartProgress();
	}

	/// <summary>
	/// Stops the progress.
	/// </summary>
	public void StopProgress()
	{
	    Helper.StopProgress();
	}

	/// <summary>
	/// Resets the progress.
	/// </summary>
	public void ResetProgress()
	{
		Helper.ResetProgress();
	}

    void SetAlpha(float a)
    {
        if (Indicator == null)
        {
            Indicator = gameObject.GetComponent<RadialProgressIndicator>();
        }
        if (Indicator != null)
        {
            // Sets alpha on every renderer below the indicator object; renderer.material gives
            // each renderer its own material instance.
            foreach (var renderer in Indicator.gameObject.GetComponentsInChildren<Renderer>())
            {
                renderer.material.color = renderer.material.color.SetAlpha(a);       
            }
        }
	}

    /// <summary>
    /// Shows the indicator.
    /// </summary>
    public void ShowIndicator()
    {
        // Show and Hide start independent coroutines; neither stops a running fade in the other
        // direction.
        StartCoroutine(MotionHelper.ChangeLinear(0.0f, 1.0f, 0.75f, null, SetAlpha));
    }

    /// <summary>
    /// Hides the indicator.
    /// </summary>
    public void HideIndicator()
    {
        StartCoroutine(MotionHelper.ChangeLinear(1.0f, 0.0f, 0.75f, null, SetAlpha));       
    }

    /// <summary>
    /// Sets a value indicating whether this <see cref="RadialProgressIndicatorHelper"/> visible.
    /// </summary>
    /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
    public bool Visible
    {
        set
        {
            // Applies at once, without a fade.
            SetAlpha(value ? 1.0f : 0.0f);
        }
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// Helper.Update runs only while started, so after StopProgress the ring keeps its value
		// here.
		if (Helper.IsStarted) {
			Helper.Update();
		}
	}
}
