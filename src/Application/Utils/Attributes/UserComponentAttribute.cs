using System;

/// <summary>
/// Catalog attribute that marks component as userComponent and
/// include it in component list
/// </summary>
public class UserComponent : Attribute
{
    /// <summary>
    /// User component group name
    /// </summary>
    public string GroupName = string.Empty;

    public UserComponent()
    {
    }

    /// <summary>
    /// Stores the group exactly as passed, so a null argument replaces the empty default.
    /// </summary>
    public UserComponent(string group)
    {
        GroupName = group;
    }
}
