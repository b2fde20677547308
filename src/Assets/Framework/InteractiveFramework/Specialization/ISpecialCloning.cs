using UnityEngine;

namespace InteractiveFramework {
	public partial interface ISpecialCloning {
	}
}
