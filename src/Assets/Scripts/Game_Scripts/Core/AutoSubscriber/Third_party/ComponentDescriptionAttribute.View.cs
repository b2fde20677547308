using System;

/// <summary>
/// An attribute to describe game components. 
/// </summary>
public partial class ComponentDescriptionAttribute : Attribute
{
    /// <summary>
    /// This component has GUI; by default component has own view and lets user set its events reaction.
    /// </summary>
    public bool HasOwnView = false;
}
