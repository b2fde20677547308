using System;

/// <summary>
/// Marks class as a ComponentBase for editor. If target type isn't set,
/// component will be added to all prefabs with FrameworkObject and all scene objects,
/// otherwise component will be added only to target types, if you point on concrete type,
/// all derived components will be shown too.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public partial class ComponentDescriptionAttribute : System.Attribute
{
    /// <summary>
    /// Mark component as obsolete in editor
    /// </summary>
    public bool TargetUnused;

    /// <summary>
    /// Custom component name for editor
    /// </summary>
    public string Name = string.Empty;

    /// <summary>
    /// Component description field
    /// </summary>
    public string Description = string.Empty;

    /// <summary>
    /// Comopnent description tooltip, it is sed while editor sets name
    /// </summary>
    public string Tooltip = string.Empty;

    /// <summary>
    /// Scene where this component works. useful for defining InitMessage handle order
    /// </summary>
    public string WorkingScene = string.Empty;
}
