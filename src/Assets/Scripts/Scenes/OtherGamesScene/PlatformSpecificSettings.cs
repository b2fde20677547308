using System.Collections.Generic;
using UnityEngine;

// Keeps its object active only on the listed platforms (all when the list is empty).
public class PlatformSpecificSettings : MonoBehaviour
{
    public List<SceneLoader.SimplePlatform> Platforms = new List<SceneLoader.SimplePlatform>();

    void Start()
    {
        var platform = SceneLoader.ActivePlatform;
        gameObject.SetActive(Platforms.Count == 0 || Platforms.Contains(platform) || Platforms.Contains(SceneLoader.SimplePlatform.Any));
    }
}
