using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using InteractiveFramework;

/// <summary>
/// FrameworkObject intended to render world object on the scene, raising
/// world events and using message flow, which is implemented for the
/// purpose of making deffered logic initialization proccess
/// </summary>
public class FrameworkObject : MonoBehaviour
{
    /// <summary>
    /// Return all framework components
    /// </summary>
    public List<ComponentBase> GetFrameworkComponents()
    {
        // GetComponents returns an array; wrapping it gives the caller a list it can change.
        return new List<ComponentBase>(gameObject.GetComponents<ComponentBase>());
    }

    /// <summary>
    /// Clone components, which aren't exist in dst list
    /// </summary>
    public void CloneFrameworkComponents(GameObject dst)
    {
        // Matching is by exact type, so a subclass of a component already on dst is still cloned.
        var components = new List<System.Type>();
        foreach (ComponentBase component in dst.GetComponents<ComponentBase>())
            components.Add(component.GetType());
        
        foreach (ComponentBase component in gameObject.GetComponents<ComponentBase>())
        {
            // The type list is not updated while cloning, so two source components of one missing
            // type are both cloned.
            if (!components.Contains(component.GetType()))
            {
                Debug.LogWarning(Logs.Fmt("Clone component '{0}'", component));
                CloneUtils.CloneComponent(dst, component);
            }
        }
    }
}
