/*
 * Creates the debug helper singleton when DebugIsEnabled is set, then destroys its own GameObject
 * either way.
 */
using UnityEngine;

public class InitDebug : MonoBehaviour {

    public bool DebugIsEnabled;

    private void Awake() {
        if (DebugIsEnabled) {
            Singleton<GameDebugHelper>.Touch();
        }
        Destroy(gameObject);
    }
}
