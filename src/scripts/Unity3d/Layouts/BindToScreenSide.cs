/*
 * Keeps an object at a fixed distance from screen edges as the main orthographic camera's visible
 * area changes. Awake picks a horizontal and a vertical edge from the object's bounds, Start
 * records the object's offsets from the edges of a default-size screen, and every Update applies
 * those offsets again against the camera's current bounds.
 */
using UnityEngine;


public class BindToScreenSide : MonoBehaviour
{
	public enum BindXType
	{
		None,
		Auto,
		Left,
		Right,
	}

	public enum BindYType
	{
		None,
		Auto,
		Top,
		Bottom,
	}

	public BindXType BindX = BindXType.Auto;
	public BindYType BindY = BindYType.Auto;

	/// <summary>
	/// These hold the edges used for the Auto setting; Awake fills them in.
	/// </summary>
	BindXType m_preferredBindX = BindXType.Left;
	BindYType m_preferredBindY = BindYType.Top;

	Vector4 m_targetSideOffset = Vector4.zero;

	void Awake()
	{
		var camera = Camera.main;
		var screenBounds = BoundsEvaluator.GetOrthoCameraBounds(camera);
		var objBounds = BoundsEvaluator.GetBounds(gameObject);

		// An object exactly at the centre binds Left and Bottom, because only a strictly greater
		// centre chooses Right or Top.
		if (objBounds.center.x > screenBounds.center.x)
		{
			m_preferredBindX = BindXType.Right;
		}
		else
		{
			m_preferredBindX = BindXType.Left;
		}

		if (objBounds.center.y > screenBounds.center.y)
		{
			m_preferredBindY = BindYType.Top;
		}
		else
		{
			m_preferredBindY = BindYType.Bottom;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		ResetPosition(transform.position);
	}

	/// <summary>
	/// Explicit changing object position. Call PrepareForPosition method internally.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void ResetPosition(Vector3 pos)
	{
		// Offsets are recomputed before binding, so the new position becomes the one kept relative
		// to the edges.
		PrepareForPosition(pos);
		BindToScreen();
	}

	/// <summary>
	/// Prepare for explicit object position changing.
	/// </summary>
	/// <param name="pos">Position.</param>
	void PrepareForPosition(Vector3 pos)
	{
		var camera = Camera.main;
		var screenBounds = BoundsEvaluator.GetOrthoCameraBounds(camera);
		
		var screenSize = new Vector2(GameInfo.DefaultScreenWidth, GameInfo.DefaultScreenHeight);
		var wx2 = (screenSize.x / 2);
		var wy2 = (screenSize.y / 2);
		
		float right = screenBounds.center.x + wx2;
		float left = screenBounds.center.x - wx2;
		float top = screenBounds.center.y + wy2;
		float bottom = screenBounds.center.y - wy2;
		
		// The vector stores offsets from the right, top, left and bottom edges in x, y, z and w.
		// With a default width of 20 and a camera centre x of 0, the edges are at -10 and 10, so
		// pos.x 8 stores x = -2 and z = 18.
		m_targetSideOffset = new Vector4(pos.x - right, pos.y - top, pos.x - left, pos.y - bottom);
	}
	
	// Update is called once per frame
	void Update ()
	{
		BindToScreen();
	}
	
	void BindToScreen()
	{
		if (BindX == BindXType.None && BindY == BindYType.None)
			return;

		var camera = Camera.main;
		var screenBounds = BoundsEvaluator.GetOrthoCameraBounds(camera);
		
		var pos = transform.position;
		
		var bindX = this.BindX;
		if (bindX != BindXType.None)
		{
			if (bindX == BindXType.Auto)
			{
				bindX = m_preferredBindX;
			}

			float objectSide;
			float targetOffset;
			if (bindX == BindXType.Right)
			{
				objectSide = screenBounds.center.x + screenBounds.extents.x;
				targetOffset = m_targetSideOffset.x;
			}
			else // bindX == BindXType.Left
			{
				objectSide = screenBounds.center.x - screenBounds.extents.x;
				targetOffset = m_targetSideOffset.z;
			}
			
			// The stored offset is added to the camera's current edge. If the visible half-width
			// grows to 12, a Right-bound object with offset -2 lands at x 10.
			pos.x = objectSide + targetOffset;
		}

		var bindY = this.BindY;
		if (bindY != BindYType.None)
		{
			if (bindY == BindYType.Auto)
			{
				bindY = m_preferredBindY;
			}
			
			float objectSide;
			float targetOffset;
			if (bindY == BindYType.Top)
			{
				objectSide = screenBounds.center.y + screenBounds.extents.y;
				targetOffset = m_targetSideOffset.y;
			}
			else // bindY == BindYType.Bottom
			{
				objectSide = screenBounds.center.y - screenBounds.extents.y;
				targetOffset = m_targetSideOffset.w;
			}
			
			pos.y = objectSide + targetOffset;
		}
		transform.position = pos;
	}
}
