using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World rectangles closed to a RandomizedMotion
/// </summary>
public class RegionsProvider : MonoBehaviour, IRegionsProvider
{
    public List<Rect> Regions = new List<Rect>();

    public IEnumerable<Rect> GetRegions()
    {
        return Regions;
    }
}
