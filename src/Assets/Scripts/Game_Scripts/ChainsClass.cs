/*
 * Serializable containers for chain data: a descriptor holds an index and a position, each chain
 * is a list of descriptors, and ChainsHolder keeps a list of such chains. ChainStore pairs a
 * holder with a chain being built and flags when Init has run.
 */
using System.Collections.Generic;
using UnityEngine;

#region Chain Descriptor (deprecated)

[System.Serializable]
public class ChainDescriptor
{
    public int Index;
    public Vector3 Position;
}

public class ChainDescriptorSetp
{
    public Vector3 Position = Vector3.zero;
}

/// <summary>
/// Wrapping each chain in a class lets Unity's serializer store a list of chains, which it cannot
/// do for a nested list directly.
/// </summary>
[System.Serializable]
public class ChainDescriptor_List
{
    public List<ChainDescriptor> Chain = new List<ChainDescriptor>();

    public void FillWithRaw (List<ChainDescriptor> src)
    {
        // Copies the list, not the descriptors inside it.
        Chain = new List<ChainDescriptor>(src);
    }
}

[System.Serializable]
public class ChainsHolder
{
    public List<ChainDescriptor_List> Holder = new List<ChainDescriptor_List>();

    public void Init()
    {
    }

    public void Reset()
    {
        Init();
    }

    public void AddChain(List<ChainDescriptor> chain)
    {
        ChainDescriptor_List newChain = new ChainDescriptor_List();
        newChain.FillWithRaw(chain);
        Holder.Add(newChain);
    }

}

[System.Serializable]
public class ChainStore
{
    public bool IsInited { get; private set; }
    public ChainsHolder Holder = new ChainsHolder();
    public List<ChainDescriptor> CurrentBuilderChain { get; private set; }

    public void Init ()
    {
        Reset();
        // Each Init call gives a fresh, empty builder chain.
        CurrentBuilderChain = new List<ChainDescriptor>();
        IsInited = true;
    }

    public void Reset ()
    {
        Holder.Init();
    }

}
#endregion
