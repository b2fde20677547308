using System;

/// <summary>
/// Attribute catalog creator ignores marked fields
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class HiddenFieldAttribute : Attribute
{
}
