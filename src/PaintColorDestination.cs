/*
 * Serves as a paint drop target that accepts only the shared draggable color. On a drop it
 * compares the dropped ColorIndex with its own: a match tints every object in ObjectsToColor to
 * the palette color, or fades them out when HideSelfOnColor is set, then disables the collider and
 * stops listening for hints. A mismatch shows the dropped color for two seconds and returns to
 * white. While enabled it follows ShowColoredDestination broadcasts to preview or hide its target
 * color.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PaintColorDestination : MonoBehaviour, IDragDestination
{
	public int ColorIndex;
	public bool HideSelfOnColor;
	public List<GameObject> ObjectsToColor = new List<GameObject>();

	/// <summary>
	/// Any source that is not a PaintDragableColor is refused.
	/// </summary>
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
		// The return value reports to the drag system whether the drop was the right color.
		bool isTrueColor = ColorIndex == dragableColor.ColorIndex;

		// Cancels a running hint tween or wrong-color flash so that two color tweens never fight
		// over the same objects.
		StopAllCoroutines();

		if (isTrueColor)
		{
			StopAllCoroutines();
			ShowCorrect(0.1f);
			collider.enabled = false;
			// Leaving the hint subscription keeps later hint-off broadcasts from blending a
			// finished target back.
			Unsubscribe();
		}
		else
		{
			ShowWrong(wrongColor);
		}

		return isTrueColor;
	}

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
				HideCorrect(0.3f);
			}
		});
	}
	/// <summary>
	/// Starts from the object's current color so that an interrupted tween continues without a
	/// jump.
	/// </summary>
	void ShowCorrect(float t)
	{
		Color current = gameObject.GetColor();
		// Lerp to good color 
		if (HideSelfOnColor)
		{
			StartCoroutine(MotionHelper.ChangeColor(current, current.SetAlpha(0), t, SetColor));
		}
		else
		{
			Color newColor = CPaintGame.I.GetColor(ColorIndex);
			StartCoroutine(MotionHelper.ChangeColor(current, newColor, t, SetColor));
		}
	}
	void HideCorrect(float t)
	{
		Color current = gameObject.GetColor();
		if (HideSelfOnColor)
		{
			StartCoroutine(MotionHelper.ChangeColor(current, current.SetAlpha(1), t, SetColor));
		}
		else
		{
			Color newColor = CPaintGame.I.GetColor(ColorIndex);
			StartCoroutine(MotionHelper.ChangeColor(newColor, Color.white, t, SetColor));
		}
	}

	void ShowWrong(Color color)
	{
		StartCoroutine(SetBadColor_Routine(color, 0.1f));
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
		// Null entries are dropped and this object is added, so SetColor always covers the object
		// itself.
		ObjectsToColor.RemoveAll((s) => s == null);
		ObjectsToColor.Add(gameObject);
	}

	void SetColor(Color c)
	{
		ObjectsToColor.ForEach(o => o.SetColor(c));
	}

	/// <summary>
	/// Tweens to the bad color in 0.1 seconds, holds for two seconds, then tweens back to white.
	/// </summary>
	IEnumerator SetBadColor_Routine(Color color, float time)
	{
		StartCoroutine(MotionHelper.ChangeColor(gameObject.GetColor(), color, 0.1f, SetColor));
		yield return new WaitForSeconds(2);
		StartCoroutine(MotionHelper.ChangeColor(gameObject.GetColor(), Color.white, 0.1f, SetColor));
	}
	
}
