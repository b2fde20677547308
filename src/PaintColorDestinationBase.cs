/*
 * Provides the drop-target flow of a paint destination while leaving the visual blending to
 * subclasses. A drop of the shared draggable color is compared by ColorIndex: a match blends to
 * the correct look, disables the collider and drops the hint subscription, while a mismatch blends
 * to the dropped color, waits and returns to the initial look. Hint broadcasts received while
 * enabled preview or undo the correct look. Subclasses implement the three blend hooks and can
 * extend OnStart.
 */
using System;
using System.Collections;
using UnityEngine;


public abstract class PaintColorDestinationBase : MonoBehaviour, IDragDestination
{
	public int ColorIndex;

	bool IDragDestination.AcceptDrag(IDragSource source)
	{
		PaintDragableColor dragableColor = source as PaintDragableColor;
		if (dragableColor == null)
		{
			return false;
		}
		return true;
	}

	bool IDragDestination.PerformDrag(IDragSource source)
	{
		PaintDragableColor dragableColor = source as PaintDragableColor;
		Color wrongColor = CPaintGame.I.GetColor(dragableColor.ColorIndex);
		bool isTrueColor = ColorIndex == dragableColor.ColorIndex;

		StopAllCoroutines();

		if (isTrueColor)
		{
			StopAllCoroutines();
			ShowCorrect(0.2f);
			collider.enabled = false;
			Unsubscribe();
		}
		else
		{
			ShowWrong(wrongColor);
		}

		return isTrueColor;
	}

	protected virtual void OnStart()
	{
	}
	/// <summary>
	/// Drives f with a value running from 0 to 1 over the given time; the returned Coroutine lets
	/// callers wait on it.
	/// </summary>
	protected Coroutine StartBlenderCoroutine(float time, Action<float> f)
	{
		return StartCoroutine(MotionHelper.ChangeLinear(0.0f, 1.0f, time, null, f));
	}

	protected abstract Coroutine BlendToIncorrect(float time, Color color);
	protected abstract Coroutine BlendToCorrect(float time, Color color);
	protected abstract Coroutine BlendToInitial(float time);

	GEvents.ISubscriber m_subscriber;
	void OnEnable()
	{
		m_subscriber = GEvents.I.Subscribe<CPaintGame.ShowColoredDestination>((ev) =>
		{
			StopAllCoroutines();
			if (ev.ShowColored)
			{
				ShowCorrect(0.3f);
			}
			else
			{
				BlendToInitial(0.3f);
			}
		});
	}
	void ShowCorrect(float t)
	{
		Color newColor = CPaintGame.I.GetColor(ColorIndex);
		BlendToCorrect(t, newColor);
	}

	void ShowWrong(Color color)
	{
		StartCoroutine(SetBadColor_Routine(color, 0.2f));
	}

	void Unsubscribe()
	{
		if (m_subscriber != null)
		{
			m_subscriber.Unsubscribe();
			m_subscriber = null;
		}
	}

	void OnDisable()
	{
		Unsubscribe();
	}

	void Start()
	{
		Utils.SetupDefaultCollider(gameObject);
		// Runs after the collider setup, so subclasses see a fully configured object.
		OnStart();
	}

	IEnumerator SetBadColor_Routine(Color color, float time)
	{
		// Yielding on the returned Coroutine makes the two-second hold start only after the
		// incorrect blend has finished.
		yield return BlendToIncorrect(time, color);
		yield return new WaitForSeconds(2);
		BlendToInitial(time);
	}
}
