/*
 * Scrolls ScrolledObject horizontally between pages. Drags move it, and when a drag ends or a
 * quick slide arrives it tweens to the nearest page, or one page further in the slide's direction.
 * Page i lies i default screen widths left of the starting position. InitializeElements, called
 * once the page count is known, creates a frame mesh per page and an indicator bar whose position
 * Update keeps in step with the scroll. The frames fade in when a drag starts and fade out when
 * the object snaps to a page, and the indicator follows that fade only when HideIndicator is set.
 */
using System;
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(AutoSubscriber))]
public class ScreenScrollHelper : MonoBehaviour {
	public bool Enabled;
	public Transform ScrolledObject;
	public bool UseDefaultScreenArea;
	public Rect ScreenArea;
	public float BorderWidth = 3;
	public float IndicatorHeight = 5;
	public int PagesCount = 1;
	public Color FrameColor = Color.blue;
	public bool HideIndicator = true;
	public Material FrameMaterial;
	GameObject m_indicator;
	Vector3 m_page0Position;
	Material m_material;

	/// <summary>
	/// Records the resting position as page 0. It also copies FrameMaterial, so fading never
	/// changes the material asset, and the frames start fully transparent. InitializeElements
	/// depends on both of these values.
	/// </summary>
	void Start() {
		m_material = new Material(FrameMaterial);
		m_material.color = FrameColor.SetAlpha(0);
		m_page0Position = ScrolledObject.position;
	}

	/// <summary>
	/// The alpha setter passed as the MotionHelper.ChangeLinear callback. When HideIndicator is
	/// set, m_indicator must already exist, which means InitializeElements must have run.
	/// </summary>
	void SetElementsAlpha(float a) {
		m_material.color = m_material.color.SetAlpha(a);
		if (HideIndicator) {
			m_indicator.renderer.material.color = m_indicator.renderer.material.color.SetAlpha(a);
		}
	}

	/// <summary>
	/// Pages are spaced by the default screen width, which does not depend on ScreenArea or on the
	/// layout's Area.width.
	/// </summary>
	float NextPageOffset { get { return GameInfo.DefaultScreenWidth; } }

	bool m_isInitialized;
	/// <summary>
	/// Only the first call builds anything, so raising PagesCount later adds no frames.
	/// </summary>
	public void InitializeElements() {
		if (!m_isInitialized) {
			m_isInitialized = true;

			for (int i = 0; i < PagesCount; i++) {
				var frame = new GameObject(Logs.Fmt("FRAME {0}", i),
										   typeof(MeshRenderer), typeof(MeshFilter));
				frame.transform.parent = ScrolledObject.transform;
				frame.transform.position = m_page0Position + new Vector3(NextPageOffset * i, 0, 0);

				frame.GetComponent<MeshFilter>().mesh = FrameMesh;
				frame.renderer.sharedMaterial = m_material;
			}

			m_indicator = new GameObject("Idicator",
										 typeof(MeshRenderer), typeof(MeshFilter));

			m_indicator.transform.parent = transform;
			// The bar is the screen area's width divided by the page count; for example, 3 pages
			// over a 900-wide area give a 300-wide bar.
			m_indicator.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(ScreenArea.width / PagesCount, IndicatorHeight);
			m_indicator.renderer.material = m_material;
			// With HideIndicator off, the bar keeps the full FrameColor and stays visible while
			// the frames fade.
			if (!HideIndicator) {
				m_indicator.renderer.material.color = FrameColor;
			}

			UpdateIndicatorPosition();
		}
	}

	[GEvents.EventHandler]
	void HandleDragStarted(InputEvents.DragStarted ev) {
		if (!Enabled) {
			return;
		}

		// Fades the frames from their current alpha up to FrameColor's alpha over 0.3 seconds.
		StartCoroutine(MotionHelper.ChangeLinear(m_material.color.a, FrameColor.a, 0.3f, null, SetElementsAlpha));
	}

	/// <summary>
	/// The ratio is 1 on the first page and 0 on the last, and the bar's left edge moves from
	/// ScreenArea.xMin to xMax minus the bar width, IndicatorHeight plus 5 below ScreenArea.yMin.
	/// Example: with 3 pages 1024 apart and the object on page 1, the ratio is 0.5. With ScreenArea
	/// running from 0 to 900, the left edge is then at 300 and the centre at 450.
	/// </summary>
	void UpdateIndicatorPosition() {
		if (m_indicator == null) {
			return;
		}

		var firstPage = GetPagePosition(0);
		var lastPage = GetPagePosition(PagesCount - 1);

		var xPos = Mathf.Clamp(ScrolledObject.position.x, lastPage.x, firstPage.x);
		// With a single page the ratio is fixed at 1, which avoids dividing by zero and pins the
		// bar at the left edge.
		var ratio = PagesCount > 1 ? (xPos - lastPage.x) / (firstPage.x - lastPage.x) : 1;
		var indicatorWidth = ScreenArea.width / PagesCount;
		var xMin = ScreenArea.xMin;
		var xMax = ScreenArea.xMax - indicatorWidth;
		var newPosition = new Vector3(Mathf.Lerp(xMin, xMax, 1 - ratio), ScreenArea.yMin - (IndicatorHeight + 5), transform.position.z);
		newPosition.x += indicatorWidth / 2;
		m_indicator.transform.position = newPosition;
	}

	Vector3 GetPagePosition(int index) {
		return m_page0Position - new Vector3(NextPageOffset * index, 0, 0);
	}

	/// <summary>
	/// A linear scan for the page closest by squared distance, with y and z included; ties go to
	/// the lower index.
	/// </summary>
	int GetNearestPageIndex(Vector3 position) {
		var nearestPageIndex = 0;
		var minDiff = float.PositiveInfinity;
		for (int i = 0; i < PagesCount; i++) {
			var page = GetPagePosition(i);
			var diff = (position - page).sqrMagnitude;
			if (diff < minDiff) {
				minDiff = diff;
				nearestPageIndex = i;
			}
		}
		return nearestPageIndex;
	}

	[GEvents.EventHandler]
	void HandleDragFinished(InputEvents.DragFinished ev) {
		if (!Enabled) {
			return;
		}

		HandleDragFinishedOrSlide();
	}

	[GEvents.EventHandler]
	void HandleDragUpdated(InputEvents.DragUpdated ev) {
		if (ScrolledObject == null || !Enabled) {
			return;
		}

		// Applies the drag's x delta directly, but refuses any move that would go more than a
		// third of a screen width right of page 0; no limit applies on the left.
		var np = ScrolledObject.transform.position;
		np.x += ev.Delta.x;
		if (np.x < m_page0Position.x + NextPageOffset / 3) {
			ScrolledObject.transform.position = np;
		}
	}

	[GEvents.EventHandler]
	void HandleQuickSlide(QuickSlide ev) {
		if (!Enabled) {
			return;
		}

		var motions = ev.GetMotions();

		// Only one of Left and Right can pass the 0.1 threshold, so this takes whichever is
		// present. A slide that is only vertical leaves m_quickSlideMotion null and is ignored.
		var left = motions.Find(m => m.Direction == QuickSlide.DirectionType.Left);
		var right = left != null ? null : motions.Find(m => m.Direction == QuickSlide.DirectionType.Right);
		m_quickSlideMotion = left != null ? left : right;

		if (m_quickSlideMotion != null) {
			HandleDragFinishedOrSlide();
		}
	}

	/// <summary>
	/// Ensures only one snap is scheduled when DragFinished and QuickSlide both arrive. The slide
	/// motion stored with it is read and then cleared by the routine.
	/// </summary>
	bool m_handlerIsPending;
	QuickSlide.MotionInfo m_quickSlideMotion;
	void HandleDragFinishedOrSlide() {
		if (!m_handlerIsPending) {
			m_handlerIsPending = true;
			StartCoroutine(HandleDragFinishedOrSlide_Routine());
		}
	}

	IEnumerator HandleDragFinishedOrSlide_Routine() {
		// Waiting for the end of the frame lets a QuickSlide that arrives after DragFinished in
		// the same frame set m_quickSlideMotion before it is read.
		yield return new WaitForEndOfFrame();
		StartCoroutine(MotionHelper.ChangeLinear(m_material.color.a, 0f, 0.3f, null, SetElementsAlpha));

		// Starts from the nearest page. A left slide then moves on to the next page and a right
		// slide moves back one, both kept within 0 to PagesCount-1.
		var newPage = GetNearestPageIndex(ScrolledObject.position);
		var easeType = iTween.EaseType.easeInOutCubic;

		if (m_quickSlideMotion != null) {
			easeType = iTween.EaseType.easeOutCubic;
			switch (m_quickSlideMotion.Direction) {
				case QuickSlide.DirectionType.Left:
					if (newPage < PagesCount - 1) {
						newPage++;
					}
					break;
				case QuickSlide.DirectionType.Right:
					if (newPage > 0) {
						newPage--;
					}
					break;
				default:
					break;
			}
		}

		// Tweens at a fixed speed of 1000 rather than over a fixed duration. The flags are cleared
		// right away, so a new drag can schedule another snap while this tween is still running.
		iTween.MoveTo(ScrolledObject.gameObject, Utils.Hash("position", GetPagePosition(newPage),
															"speed", 1000f,
															"easetype", easeType,
															"movetopath", false));
		m_handlerIsPending = false;
		m_quickSlideMotion = null;
	}

	void Update() {
		UpdateIndicatorPosition();
	}

	/// <summary>
	/// Built once, on first use, from the ScreenArea size and that size reduced by BorderWidth on
	/// each side; all frames share this mesh.
	/// </summary>
	Mesh m_frameMesh;
	Mesh FrameMesh {
		get {
			if (m_frameMesh == null) {
				m_frameMesh = GeomUtils.CreateRectMeshData(ScreenArea.width, ScreenArea.height,
														   ScreenArea.width - BorderWidth * 2,
														   ScreenArea.height - BorderWidth * 2).MakeMesh();
			}
			return m_frameMesh;
		}
	}
}
