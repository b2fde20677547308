/*
 * Draws gizmo guide lines through the object's position: a vertical line, a horizontal line or
 * both, each 2000 units long and in its own colour. None draws nothing.
 */
using UnityEngine;

public class BoundMarker : MonoBehaviour
{
	public enum BoundsType
	{
		None,
		Vertical,
		Horizontal,
		Both,
	}

	public Color	VerticalColor = Color.red;
	public Color	HorizontalColor = Color.red;
	public BoundsType UsedBounds = BoundsType.Both;

	void OnDrawGizmos()
	{
		if (UsedBounds == BoundsType.Both || UsedBounds == BoundsType.Vertical)
		{
			Gizmos.color = VerticalColor;
			Gizmos.DrawLine(transform.position + new Vector3(0, -1000, 0), transform.position + new Vector3(0, 1000, 0));
		}

		if (UsedBounds == BoundsType.Both || UsedBounds == BoundsType.Horizontal)
		{
			Gizmos.color = HorizontalColor;
			Gizmos.DrawLine(transform.position + new Vector3(-1000, 0, 0), transform.position + new Vector3(1000, 0, 0));
		}
	}
}
