/*
 * Turns an object to face its horizontal travel by switching y rotation between 0 and -180,
 * instantly or through iTween. LateUpdate runs the check each frame, or once per DelayForRotation
 * seconds via a coroutine when that is positive.
 */
using UnityEngine;
using System.Collections;
using System;

public class RotateByDirection : MonoBehaviour {
	public enum LookAtStart {
		None,
		ToLeft,
		ToRight
	}

	public float RotationTime;
	public LookAtStart LookTo;
	/// <summary>
	/// Only the sign is used: moving along x with this sign keeps rotation 0, moving against it
	/// turns to -180.
	/// </summary>
	public float InitialDirection = 1;
	public float DelayForRotation = -1;

	private Vector3 m_oldPosition;
	bool m_rotateInProcessing;
	bool m_rotateCoroutineStarted;


	bool m_isEnabled = true;

	IEnumerator Start() {
		m_oldPosition = transform.position;

		yield return new WaitForEndOfFrame();
		// The one-unit shift equals the movement threshold in CheckOrientation, so a later check
		// sees it as travel and faces that way.
		switch ( LookTo ) {
			case LookAtStart.ToRight:
				var posR = transform.position;
				posR.x += 1;
				transform.position = posR;
				break;
			case LookAtStart.ToLeft:
				var posL = transform.position;
				posL.x -= 1;
				transform.position = posL;
				break;
		}
	}

	public void SetEnabled( bool enabled ) {
		m_isEnabled = enabled;
		if ( m_isEnabled )
			m_oldPosition = transform.position;
	}

	private void RotateDone() {
		m_rotateInProcessing = false;
	}

	private void SetOrientation( bool negateDirection) {
		var euler = new Vector3(0, negateDirection ? -180 : 0, 0);
		if ( RotationTime > 0 ) {
			m_rotateInProcessing = true;
			// RotateDone is called on completion and clears the flag; until then CheckOrientation
			// starts no other rotation.
			iTween.RotateTo( gameObject, Utils.Hash( "name", "rotating", "rotation", euler,
				"easetype", iTween.EaseType.linear, "time", RotationTime, "oncomplete", "RotateDone", "oncompletetarget", gameObject ) );
		}
		else {
			transform.rotation = Quaternion.Euler( euler );
		}
	}

	IEnumerator Rotate_Routine( ) {
		m_rotateCoroutineStarted = true;
		yield return new WaitForSeconds( DelayForRotation );
		CheckOrientation( );
		m_rotateCoroutineStarted = false;
	}

	void CheckOrientation( ) {
		var pos = transform.position;

		// Returning without updating m_oldPosition lets small moves add up until the object is a
		// full unit away.
		if ( ( m_oldPosition - pos ).magnitude < 1.0f )
			return;

		if ( m_isEnabled && !m_rotateInProcessing ) {
			var dir = MathUtils.V2FromV3( pos ) - MathUtils.V2FromV3( m_oldPosition );
			var negateDirection = Math.Sign( dir.x ) != Math.Sign( InitialDirection );
			var isFlipped = transform.right.x < 0;
			if ( negateDirection != isFlipped )
				SetOrientation( negateDirection );
		}
		m_oldPosition = pos;
	}

	void LateUpdate( ) {
		if ( DelayForRotation <= 0 )
			CheckOrientation( );
		else if ( !m_rotateCoroutineStarted )
			StartCoroutine( Rotate_Routine() );
	}
}
