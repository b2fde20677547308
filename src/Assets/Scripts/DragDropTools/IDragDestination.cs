/*
 * Declares a drag target with separate bool methods to accept and perform a drag.
 */
using UnityEngine;

public interface IDragDestination {
	bool AcceptDrag( IDragSource source );
	bool PerformDrag( IDragSource source );
}
