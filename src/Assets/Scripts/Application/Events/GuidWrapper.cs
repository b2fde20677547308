using System;

/// <summary>
/// A unique id of events system entries and sounds, compared by value
/// </summary>
public sealed class GuidWrapper
{
    /// <summary>
    /// An id that is not set
    /// </summary>
    public static readonly GuidWrapper Empty = new GuidWrapper(Guid.Empty);

    /// <summary>
    /// Create a new unique id
    /// </summary>
    public GuidWrapper()
        : this(Guid.NewGuid())
    {
    }

    private GuidWrapper(Guid guid)
    {
        m_guid = guid;
    }

    /// <summary>
    /// Wrap existing guid
    /// </summary>
    public static GuidWrapper Wrap(Guid guid)
    {
        return new GuidWrapper(guid);
    }

    public bool IsEmpty
    {
        get { return m_guid == Guid.Empty; }
    }

    public static implicit operator Guid(GuidWrapper wrapper)
    {
        return (object)wrapper != null ? wrapper.m_guid : Guid.Empty;
    }

    public static bool operator ==(GuidWrapper a, GuidWrapper b)
    {
        return (Guid)a == (Guid)b;
    }

    public static bool operator !=(GuidWrapper a, GuidWrapper b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is GuidWrapper && this == (GuidWrapper)obj;
    }

    public override int GetHashCode()
    {
        return m_guid.GetHashCode();
    }

    public override string ToString()
    {
        return m_guid.ToString();
    }

    private Guid m_guid;
}
