/*
 * Finds colliders in a circle around a point. It moves one shared kinematic trigger capsule there
 * for two physics steps and collects OnTriggerStay hits, then parks the capsule far away and
 * passes the hits to a callback. Prepare creates the single instance on demand, and casts take
 * turns through m_isCasting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>Helper that make cast a capsule and detect overlapped colliders, to avoid using unstable box colliders</summary>
public class CapsuleCastHelper : MonoBehaviour
{
	static CapsuleCastHelper m_instance;

	public CapsuleCastHelper ()
	{
	}

	void PutOutsideOfScene ()
	{
		transform.position = new Vector3(-10000, -10000, 0);
	}

	void Start ()
	{
		var mainCamera = Camera.main;

		var rigidBody = gameObject.GetOrAddComponent<Rigidbody>();
		rigidBody.useGravity = false;
		rigidBody.isKinematic = true;

		var capsuleCollider = gameObject.GetOrAddComponent<CapsuleCollider>();
		capsuleCollider.isTrigger = true;
		capsuleCollider.radius = 50;
		// Direction 2 lays the capsule along z. CastAt centres it at camera z + far/2, and at
		// three times the far clip plane long it spans the view depth: far 1000 and camera z -10
		// give z -1010 to 1990.
		capsuleCollider.height = mainCamera.farClipPlane * 3;
		capsuleCollider.direction = 2;

		PutOutsideOfScene();
	}

	bool m_doCollectHits;
	List<Collider> m_currentList = new List<Collider>();

	void OnTriggerStay (Collider other)
	{
		if (m_doCollectHits) {
			// Contains keeps each collider once, even though OnTriggerStay reports it on every
			// physics step.
			if (!m_currentList.Contains(other)) {
				m_currentList.Add(other);
			}
		}
	}

	bool m_isCasting;

	void OnDisable ()
	{
		m_isCasting = false;
	}

	IEnumerator WaitTrigger_Routine (Vector3 worldPoint, float radius, Action<Collider[]> callback)
	{
		// One cast at a time: the helper has one place and one list of hits
		while (m_isCasting) {
			yield return null;
		}
		m_isCasting = true;
		(collider as CapsuleCollider).radius = radius;	
		transform.position = worldPoint;
		m_currentList.Clear();
		// Collection starts only after one physics step at the new place, so only stays reported
		// during the second step are kept.
		yield return new WaitForFixedUpdate();
		m_doCollectHits = true;
		yield return new WaitForFixedUpdate();
		var hits = m_currentList.ToArray();
		m_doCollectHits = false;
		m_isCasting = false;
		PutOutsideOfScene();
		callback(hits);
	}

	void PrepareCast (Vector3 worldPoint, float radius, Action<Collider[]> callback)
	{
		StartCoroutine(WaitTrigger_Routine(worldPoint, radius, callback));	
	}

	public static void CastAt (Vector3 worldPoint, float radius, Action<Collider[]> callback)
	{
		var castHelper = Prepare();
		var mainCamera = Camera.main;
		var cameraTransform = mainCamera.transform;
		var worldPointZ = cameraTransform.position.z + mainCamera.farClipPlane / 2;
		castHelper.PrepareCast(new Vector3(worldPoint.x, worldPoint.y, worldPointZ), radius, callback);
	}

	public static CapsuleCastHelper Prepare ()
	{
		if (m_instance == null) {
			var gameObject = new GameObject(
				"_Capsule Cast Helper",
				new [] {
					typeof(CapsuleCastHelper),
					typeof(Rigidbody),
					typeof(CapsuleCollider)
				}
			);
			m_instance = gameObject.GetComponent<CapsuleCastHelper>();
		}
		return m_instance;
	}
}
