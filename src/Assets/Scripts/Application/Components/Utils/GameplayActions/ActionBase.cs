using UnityEngine;

/// <summary>
/// A base class for all event point actions
/// </summary>
public class ActionBase : MonoBehaviour
{
    /// <summary>
    /// Remove action from event point after first call
    /// </summary>
    [HiddenField]
    public bool Once = false;

    /// <summary>
    /// Do not call this handler while raising parent event
    /// </summary>
    [HiddenField]
    public bool DontUse = false;

    /// <summary>
    /// Default target object of action
    /// </summary>
    [HiddenField]
    public GameObject TargetObject = null;

    /// <summary>
    /// Get default target object of action
    /// </summary>
    public GameObject GetDefaultTarget()
    {
        // Unity's overloaded comparison also treats a destroyed TargetObject as null.
        return TargetObject != null ? TargetObject : gameObject;
    }

    /// <summary>
    /// Call action remotely
    /// </summary>
    public void DoAction(GameObject sender)
    {
        // The flag lives on the component, so a Once action shared by several event points runs
        // only once in total.
        if (Once && m_alreadyCalled)
            return;
        m_alreadyCalled = true;
        // A set TargetObject overrides the sender. GetDefaultTarget falls back to this object
        // instead of the sender.
        DoActionImpl(TargetObject != null ? TargetObject : sender);
    }

    /// <summary>
    /// Overridable function that implements action logic
    /// </summary>
    virtual protected void DoActionImpl(GameObject target)
    { }

    private bool m_alreadyCalled = false;
}
