/*
 * Stores a rectangle as its left and top edges, width, height and depth in serialized private
 * fields; Center and Size are derived from these on each read.
 */
using System;
using UnityEngine;

/// <summary>
/// A world space rectangle in the XY plane at depth Z, y up: Top is its upper edge
/// </summary>
[Serializable]
public class WorldRect
{
    [SerializeField]
    private float m_left;
    [SerializeField]
    private float m_top;
    [SerializeField]
    private float m_width;
    [SerializeField]
    private float m_height;
    [SerializeField]
    private float m_z;

    /// <summary>
    /// The constructor leaves Z at 0. Width can only be read and height has no property, so both
    /// are fixed after construction.
    /// </summary>
    public WorldRect(float left, float top, float width, float height)
    {
        m_left = left;
        m_top = top;
        m_width = width;
        m_height = height;
    }

    public float Left
    {
        get { return m_left; }
        set { m_left = value; }
    }

    public float Top
    {
        get { return m_top; }
        set { m_top = value; }
    }

    public float Width
    {
        get { return m_width; }
    }

    public float Z
    {
        get { return m_z; }
        set { m_z = value; }
    }

    public Vector3 Center
    {
        // Since y is up, the center lies below Top: left 0, top 10, width 4, height 6 give (2, 7,
        // Z).
        get { return new Vector3(m_left + m_width / 2f, m_top - m_height / 2f, m_z); }
    }

    public Vector3 Size
    {
        // The depth of the size is always 0.
        get { return new Vector3(m_width, m_height, 0f); }
    }
}
