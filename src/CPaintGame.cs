/*
 * Runs a drag-and-drop painting game by reacting to global game events and republishing them as
 * inspector-hidden event points with optional sounds. When the intro teller finishes it starts a
 * hint and sets the progress total from the number of destination components found. Taking,
 * putting and dropping a color arrive as the nested action events, and one reusable draggable
 * color object is handed to every color source. Wrong drops are counted so that a streak starts
 * the hint, which broadcasts ShowColoredDestination true and then false. Progress reaching its end
 * starts a short delayed finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tools;



[UserComponent]
[RequireComponent(typeof(AutoSubscriber))]
public class CPaintGame : ComponentBase
{
	[UnityEngine.HideInInspector]
	public EventPoint OnTakeColor = new EventPoint();
	[UnityEngine.HideInInspector]
	public EventPoint OnPutColorRight = new EventPoint();
	[UnityEngine.HideInInspector]
	public EventPoint OnPutColorWrong = new EventPoint();
	[UnityEngine.HideInInspector]
	public EventPoint OnDropColor = new EventPoint();
	[UnityEngine.HideInInspector]
	public EventPoint OnDone = new EventPoint();
	[UnityEngine.HideInInspector]
	public EventPoint OnHintDone = new EventPoint();

	public class TakeColor : GEvents.ActionEvent<TakeColor> {}
	public class PutColor : GEvents.ActionEvent<PutColor>
	{
		public bool IsRight;
	};
	public class DropColor : GEvents.ActionEvent<DropColor> { }
	public class ShowColoredDestination : GEvents.ActionEvent<ShowColoredDestination>
	{
		/// <summary>
		/// Read by destinations: true tints or fades them to their target look, false blends them
		/// back.
		/// </summary>
		public bool ShowColored;
		/// <summary>
		/// Wraps the value in a new event instance so callers can broadcast with one call.
		/// </summary>
		public static void Call(bool showColored)
		{
			var e = new ShowColoredDestination();
			e.ShowColored = showColored;
			GEvents.ActionEvent<ShowColoredDestination>.Call(e);
		}
	};

	public Material ColorMaterial;



	public SoundSource2 TakeColorSound;
	public SoundSource2 PutRightSound;
	public SoundSource2 PutWrongSound;
	public SoundSource2 DropColorSound;
	public SoundSource2 DoneSound;

	[Serializable]
	public class ColorEntry
	{
		public int Index;
		public Color Color;
	};
	/// <summary>
	/// Looked up by Index, not by list position, so entries may be in any order and indices may
	/// skip.
	/// </summary>
	public List<ColorEntry>  Colors = new List<ColorEntry>();

	public Color CircleBorderColor = new Color32(90, 177, 214, 255);
	public float CircleBorderWidth = 0.2f;

	public float DragableCircleScale = 0.9f;

	public bool AutoSetProgressText = true;

	[UserProperty(Description = "Colored Hint Time")]
	public float ShowHintTime = 2.0f;
	public int WrongCountToShowHint = 3;
	/// <summary>
	/// Lets a color pick cancel a running hint, which would otherwise still broadcast its hide step
	/// later.
	/// </summary>
	bool m_hintInProgress = false;

	/// <summary>
	/// A ShowHintTime of zero or less skips the show and hide broadcasts but still raises
	/// OnHintDone and clears the flag at once.
	/// </summary>
	IEnumerator ShowColored_HintRoutine()
	{
		m_hintInProgress = true;
		if (ShowHintTime > 0)
		{
			ShowColoredDestination.Call(true);
			yield return new WaitForSeconds(ShowHintTime);
			ShowColoredDestination.Call(false);
		}
		OnHintDone.Raise(gameObject);
		m_hintInProgress = false;
	}

	bool m_gameIsStarted = false;
	/// <summary>
	/// Counts wrong drops since the last right one; a right drop and each hint reset it.
	/// </summary>
	int m_wrongCounter = 0;


	private static CPaintGame m_instance = null;
	/// <summary>
	/// Caches the first instance FindObjectOfType returns; while none is found the cache stays
	/// null, so every access searches again.
	/// </summary>
	public static CPaintGame I
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = (CPaintGame)FindObjectOfType(typeof(CPaintGame));
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Returns the first entry whose Index matches, or black if none does; with only {Index 2,
	/// red}, GetColor(5) gives black.
	/// </summary>
	public Color GetColor(int index)
	{
		var color = Colors.Find(c => c.Index == index);
		return color != null ? color.Color : Color.black;
	}

	public Texture2D CreateCircleTexture(int colorIndex)
	{
		// Builds a 128-pixel radial swatch in the palette color with the configured border width
		// and border color.
		return TextureGenerator.CreateRadialTextureWithSharpBorder(128, GetColor(colorIndex), CircleBorderWidth, CircleBorderColor, false, false);
	}

	PaintDragableColor m_dragableColor;
	/// <summary>
	/// Creates the draggable on first use and then reuses it, reactivating it and preparing it for
	/// the requesting source on every call.
	/// </summary>
	public IDragSource GetDragableColor(PaintColorSource colorSource)
	{
		if (m_dragableColor == null)
		{
			m_dragableColor = new GameObject("Dragable Color", typeof(PaintDragableColor)).GetComponent<PaintDragableColor>();
		}
		m_dragableColor.gameObject.SetActive(true);
		m_dragableColor.PrepareForSource(colorSource);
		return m_dragableColor;
	}

	IEnumerator FinalizeGame_Routine()
	{
		// Waits half a second before OnDone and the done sound.
		yield return new WaitForSeconds(0.5f);
		OnDone.Raise(gameObject);
		if (DoneSound != null)
		{
			DoneSound.Play();
		}
	}

	[GEvents.EventHandler]
	void HandleStartTellerDone(Page.StartTellerIsDone ev)
	{
		StartCoroutine(ShowColored_HintRoutine());
		if (AutoSetProgressText)
		{
			// Counts every active object of both destination component types, so each target to
			// fill adds one step to progress.
			int n = FindObjectsOfType(typeof(PaintColorDestinationBase)).Length + FindObjectsOfType(typeof(PaintColorDestination)).Length;
			ProgressTextHelper.InitializeProgress.Call(n);
		}
	}

	[GEvents.EventHandler]
	void HandleProgressDone(ProgressTextHelper.ProgressDone ev)
	{
		StartCoroutine(FinalizeGame_Routine());
	}

	[GEvents.EventHandler]
	void HandleTakeColor(CPaintGame.TakeColor ev)
	{
		m_gameIsStarted = true;
		if (m_hintInProgress)
		{
			// Stops every coroutine on this component, not only the hint, then broadcasts the hide
			// step the stopped hint would have sent.
			StopAllCoroutines();
			ShowColoredDestination.Call(false);
			m_hintInProgress = false;
		}
		OnTakeColor.Raise(gameObject);
		if (TakeColorSound != null)
		{
			TakeColorSound.Play();
		}
	}
	[GEvents.EventHandler]
	void HandlePutColor(CPaintGame.PutColor ev)
	{
		if (ev.IsRight)
		{
			if (PutRightSound != null)
			{
				PutRightSound.Play();
			}
			m_wrongCounter = 0;
			OnPutColorRight.Raise(gameObject);
		}
		else
		{
			if (PutWrongSound != null)
			{
				PutWrongSound.Play();
			}
			OnPutColorWrong.Raise(gameObject);

			// The counter is incremented before the compare, so with WrongCountToShowHint 3 the
			// third wrong drop in a row starts the hint; a value of zero or less never matches.
			if (++m_wrongCounter == WrongCountToShowHint)
			{
				StartCoroutine(ShowColored_HintRoutine());
				m_wrongCounter = 0;
			}
		}
	}
	[GEvents.EventHandler]
	void HandleDropColor(CPaintGame.DropColor ev)
	{
		OnDropColor.Raise(gameObject);
		if (DropColorSound != null)
		{
			DropColorSound.Play();
		}
	}
}
