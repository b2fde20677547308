/*
 * Declares a source that supplies a DiscreteSpace through GetSpace.
 */
using InteractiveFramework;
using UnityEngine;

public interface IDiscreteSpaceProvider {
	DiscreteSpace GetSpace();
}
