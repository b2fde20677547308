/*
 * Declares an object that supplies a sequence of Rect regions.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IRegionsProvider {
	IEnumerable<Rect> GetRegions();
}
