/*
 * Gives every ComponentBase a hidden events container; RaiseEvent fires the named event with this
 * GameObject as context.
 */
using UnityEngine;

public partial class ComponentBase : MonoBehaviour
{
    [HideInInspector]
    public EventsDataContainer Container = new EventsDataContainer();

    public void RaiseEvent(string eventUID)
    {
        Container.RaiseEvent(gameObject, eventUID);
    }
}
