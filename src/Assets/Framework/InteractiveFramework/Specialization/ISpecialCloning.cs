using UnityEngine;

namespace InteractiveFramework {
	public interface ISpecialCloning {
		object ClonePostprocess(object source, object destination, GameObject host);
	}
}
