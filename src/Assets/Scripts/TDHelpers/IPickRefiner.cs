/*
 * Declares a check that returns a bool for a given raycast hit.
 */
using UnityEngine;

public interface IPickRefiner {
	bool RefinePick( RaycastHit hit );
}
