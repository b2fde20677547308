/*
 * Each frame, shrinks every listed transform in X and Y as its world Z rises from MinZ toward
 * MaxZ.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScaleByDepth : MonoBehaviour {

	public float MinZ;
	public float MaxZ = 100f;
	public float MinScale = 0.25f;
	public float MaxScale = 1f;

	public List<Transform> ControlledTransform;

	// Update is called once per frame
	void Update () {
		ControlledTransform.ForEach (t => {
			var k = Mathf.Clamp01((t.transform.position.z - MinZ) / (MaxZ - MinZ));		
			// With the defaults, Z = 50 gives k = 0.5 and scale 0.625, while the local Z scale is
			// forced to 1.
			var scale = Mathf.Lerp(MinScale, MaxScale, 1f - k);			
			t.localScale = new Vector3(scale, scale, 1f);			
		});
	}	
}
