/*
 * Each LateUpdate, rescales local z under every node of this hierarchy: a lone child gets plus or
 * minus 0.05, several children get z divided by their z spread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CompactZ : MonoBehaviour {
	public List<GameObject> Exclude = new List<GameObject>();

	static void ForeachChild( Transform t, Action<Transform> f ) {
		var count = t.GetChildCount();
		for ( int i = 0; i < count; ++i )
			f( t.GetChild( i ) );
	}

	void LateUpdate() {
		CompactChildrenZ( transform, Exclude );
	}

	public static void CompactChildrenZ( Transform root, List<GameObject> exclude ) {
		var count = root.GetChildCount();
		if ( count == 1 ) {
			var singleChild = root.GetChild( 0 );
			var localPos = singleChild.localPosition;
			// Positive z becomes 0.05; zero or negative becomes -0.05.
			localPos.z = localPos.z > 0 ? 0.05f : -0.05f;
			singleChild.localPosition = localPos;
		}
		else if ( count > 1 ) {
			var maxZ = float.NegativeInfinity;
			var minZ = float.PositiveInfinity;
			Action<Transform> getMinMax = child => {
				if ( child.localPosition.z > maxZ ) maxZ = child.localPosition.z;
				if ( child.localPosition.z < minZ ) minZ = child.localPosition.z;
			};
			ForeachChild( root, getMinMax );
			// Lerping from min/depth to max/depth by (z - min)/depth gives z/depth, so z of 2, 4
			// and 6 become 0.5, 1 and 1.5.
			var localDepth = maxZ - minZ;
			var normalizedMinZ = minZ / localDepth;
			var normalizedMaxZ = maxZ / localDepth;
			// Excluded children still set min and max above but keep their own z.
			ForeachChild( root, child => {
				if ( !exclude.Contains( child.gameObject ) && localDepth > 0 ) { // children on one z keep it
					var pos = child.localPosition;
					var newPos = pos;
					var relativeValue = ( pos.z - minZ ) / localDepth;
					newPos.z = Mathf.Lerp( normalizedMinZ, normalizedMaxZ, relativeValue );
					child.localPosition = newPos;
				}
			} );
		}
		// Recursion also reaches the children of excluded objects.
		ForeachChild( root, c => CompactChildrenZ( c, exclude ) );
	}
}
