/*
 * Turns BaseVector into world space and normalizes it to give Direction, then draws it in the
 * editor as a line of DrawLength in DrawColor.
 */
using System;
using UnityEngine;

public class VectorMarker : MonoBehaviour
{
	[Serializable]
	public class EditorState
	{		
		public float DrawLength = 50f;
		public Color DrawColor = Color.red;
	}

	public EditorState EdState = new EditorState ();	
	public Vector3 BaseVector = Vector3.right;

	public Vector3 Direction {
		get {			
			return transform.TransformDirection (BaseVector).normalized;
		}
	}

	void OnDrawGizmos ()
	{	
	    Gizmos.color = EdState.DrawColor;		
		Gizmos.DrawLine (transform.position, transform.position + Direction * EdState.DrawLength);
	}

	
}
