using System;

/// <summary>
/// Custom inspector doesn't show marked members
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class InspectorIgnoreAttribute : Attribute
{
}
