/// <summary>
/// A class that represents void type in events system
/// </summary>
public sealed class VoidType
{
    /// <summary>
    /// A singleton that represents value of void type
    /// </summary>
    public static VoidType Value
    {
        get
        {
            // The void value is null, so callers get null rather than an instance.
            return null;
        }
    }
}
