using System;

/// <summary>
/// Mark Framework component as hidden. This component will not cloned to all instantiated objects and wont be attached
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class HiddenComponentAttribute : Attribute
{
    /// <summary>
    /// Hide component
    /// </summary>
    public bool IsHidden = true;
}
