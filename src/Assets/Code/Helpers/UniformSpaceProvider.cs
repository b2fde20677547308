using UnityEngine;

/// <summary>
/// The camera view split into uniform cells (the space of a RandomizedMotion)
/// </summary>
public class UniformSpaceProvider : MonoBehaviour, IDiscreteSpaceProvider
{
    public float CellWidth = 100f;
    public float CellHeight = 100f;

    public DiscreteSpace GetSpace()
    {
        return new UniformDiscreteSpace { UniformCellWidth = CellWidth, UniformCellHeight = CellHeight };
    }
}
