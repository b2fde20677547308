using System;

/// <summary>
/// An attribute to describe game components. 
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ComponentDescriptionAttribute : Attribute
{
    /// <summary>
    /// Name for the component.
    /// </summary>
    public string Name;

    /// <summary>
    /// This component is declared to be an event listener.
    /// </summary>
    public bool TargetUnused = false;

    /// <summary>
    /// This component has GUI; by default component has own view and lets user set its events reaction.
    /// </summary>
    public bool HasOwnView = false;
}
