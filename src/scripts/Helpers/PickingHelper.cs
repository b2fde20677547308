using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary> Pickable object that provide properties tp be picked with PickingHelper </summary>
public class Pickable : MonoBehaviour
{
	/// <summary>Reject picking an item by depth rule: if some items are within same point, the nearest object is picked </summary>
	public bool RejectByDepth;
}

/// <summary> Helper that provide picking abilities to user through PickingHelper.PickAtScreen message event </summary>
/// <example>
/// var picked = PickingHelper.PickAtScreen.Send(new PickingHelper.PickAtScreen { Filter = o => o.tag == "entity" }, null);
/// if (picked != null && picked.tag == "entity")
/// {
/// 	// ... do something
/// }
/// </example>
[RequireComponent(typeof(AutoSubscriber))]
public class PickingHelper : MonoBehaviour
{
	[GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
	public class PickAtScreen : GEvents.FuncEvent<PickAtScreen, GameObject>
	{
		/// <summary>Render camera to pick object. If omitted the global Camera.main would used</summary>
		public Camera PickingCamera;

		/// <summary>Point on screen in screen space (direct screen coordinates)</summary>
		public Vector2 PickAt;

		/// <summary>List of ignored objects (must have Pickable component attached)</summary>
		public IEnumerable<GameObject> Ignore;

		/// <summary>Filter for pickable objects</summary>
		public Predicate<GameObject> Filter;
	}

	[GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
	public class PickAtScreenRegion : GEvents.ActionEvent<PickAtScreenRegion>
	{
		/// <summary>Radius of region to pick inside. In world space</summary>
		public float RegionRadius = 50;
		/// <summary>Render camera to pick object. If omitted the global Camera.main would used</summary>
		public Camera PickingCamera;
		/// <summary>Point on screen in screen space (direct screen coordinates)</summary>
		public Vector2 PickAt;
		/// <summary>Is need to pick all items within the region. Otherwise only closest object to camera would be processed</summary>
		public bool PickAll;
		/// <summary>List of ignored objects (must have Pickable component attached)</summary>
		public IEnumerable<GameObject> Ignore;
		/// <summary>Filter for pickable objects</summary>
		public Predicate<GameObject> Filter;
		/// <summary>Callback to be called after PickingHelper completes its work</summary>
		public Action<GameObject[]> Callback;
	}

	public PickingHelper ()
	{
	}

	void Awake ()
	{
		// The shared cast helper is parented under this object.
		CapsuleCastHelper.Prepare().transform.parent = transform;
	}

	/// <summary>
	/// Drops hits whose object has an IPickRefiner that rejects them. Null in gives null out.
	/// </summary>
	List<RaycastHit> RefineHits (IEnumerable<RaycastHit> hits)
	{
		if (hits == null) {
			return null;
		}
		return hits.Filter(hit => {
			var go = hit.collider.gameObject;
			var refiner = go.GetInterface<IPickRefiner>();
			if (refiner != null) {
				return refiner.RefinePick(hit);
			}
			return true;
		});
	}

	/// <summary>
	/// Sorts by z ascending, then removes every object after the first that has RejectByDepth. For
	/// z values 1, 2, 3, a flagged object at 3 is removed, while the one at 1 always stays.
	/// </summary>
	void ProcessAllPicked (List<GameObject> allPicked)
	{
		if (allPicked.Count > 1) {
			allPicked.Sort((o1, o2) => o1.transform.position.z.CompareTo(o2.transform.position.z));
			List<GameObject> toRemove = null;
			for (int i = 1; i < allPicked.Count; i++) {
				var go = allPicked[i];
				var pickable = go.GetComponent<Pickable>();
				if (pickable != null && pickable.RejectByDepth) {
					if (toRemove == null) {
						toRemove = new List<GameObject>();
					}
					toRemove.Add(go);
				}
			}
			if (toRemove != null) {
				allPicked.RemoveAll(toRemove.Contains);
			}
		}
	}

	[GEvents.EventHandler]
	GameObject HandlePickAtScreen (PickAtScreen ev)
	{
		// Ignored objects are moved to the "Ignore Raycast" layer for the cast, then restored by
		// position. Ignore must enumerate in the same order both times.
		List<int> layers = null;
		if (ev.Ignore != null) {
			layers = new List<int>();
			int ignoreLayer = LayerMask.NameToLayer("Ignore Raycast");
			foreach (var go in ev.Ignore) 
			{
				layers.Add(go.layer);
				go.layer = ignoreLayer;
			}
		}
		GameObject result = null;
		var camera = ev.PickingCamera != null ? ev.PickingCamera : Camera.main;
		var pickAtPos = ev.PickAt;
		var ray = camera.ScreenPointToRay(pickAtPos);

		// Without a Filter, the nearest hit by ray distance wins and RejectByDepth is not applied.
		if (ev.Filter == null) {
			var rayHits = RefineHits(Physics.RaycastAll(ray));
			if (rayHits.Count > 0) {
				result = rayHits.OrderBy(hit => hit.distance).First().collider.gameObject;
			}
		}
		else {
			var rayHits = RefineHits(Physics.RaycastAll(ray));
			if (rayHits != null && rayHits.Count > 0) {
				var nearHitObjects = rayHits.Map(hit => hit.collider.gameObject);
				// With a Filter, the result is the first object in z order that survives
				// RejectByDepth and passes the filter.
				ProcessAllPicked(nearHitObjects);
				foreach (var go in nearHitObjects) {
					if (ev.Filter(go)) {
						result = go;
						break;
					}
				}
			}
		}
		
		if (ev.Ignore != null) {
			int i = 0;
			foreach (var go in ev.Ignore) {
				go.layer = layers[i++];
			}
		}
		return result;
	}

	[GEvents.EventHandler]
	void HandlePickAtScreenRegion (PickAtScreenRegion ev)
	{
		// The region result is delivered only through Callback, so without one there is nothing to
		// do.
		if (ev.Callback == null) {
			Debug.LogWarning("Call 'PickAtScreenRegion',  but Callback isn't specified");
			return;
		}
		var camera = ev.PickingCamera != null ? ev.PickingCamera : Camera.main;
		var cameraTransform = camera.transform;
		// The screen point is converted just beyond the near plane to get world x and y. z is then
		// set to mid-frustum, matching CastAt.
		var pickingNearPoint = camera.ScreenToWorldPoint(new Vector3(ev.PickAt.x, ev.PickAt.y, cameraTransform.position.z + camera.nearClipPlane + 0.5f));
		var worldPoint = new Vector3(pickingNearPoint.x, pickingNearPoint.y, cameraTransform.position.z + camera.farClipPlane / 2);
		
		// Runs after two fixed updates, not within this handler.
		CapsuleCastHelper.CastAt(worldPoint, ev.RegionRadius, hitColliders => {
			var goList = new List<GameObject>();
			if (hitColliders.Length > 0) {
				goList = hitColliders.Map(c => c.gameObject).ToList();
				ProcessAllPicked(goList);
				// Here Ignore works by list membership, not by layer.
				if (ev.Ignore != null || ev.Filter != null) {
					var toIgnore = ev.Ignore != null ? new List<GameObject>(ev.Ignore) : new List<GameObject>();
					goList.RemoveAll(go => {
						if (toIgnore.Contains(go)) {
							return true;
						}
						return ev.Filter != null ? !ev.Filter(go) : false;
					});
				}
			}
			// Without PickAll only the first object, with the lowest z after filtering, is kept.
			// If nothing is hit, an empty array is passed.
			if (goList.Count > 1 && !ev.PickAll) {
				goList.RemoveRange(1, goList.Count - 1);
			}
			ev.Callback(goList.ToArray());
		});
	}
}
