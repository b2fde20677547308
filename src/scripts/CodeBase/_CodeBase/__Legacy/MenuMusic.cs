/*
 * Marks its GameObject to survive scene loads once Start runs.
 */
using UnityEngine;

//-----------------------------------------------------------------------------

public class MenuMusic : MonoBehaviour {
  private void Start() {
    Object.DontDestroyOnLoad(gameObject);
  }
}
