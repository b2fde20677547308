/*
 * Raises OnTrigger when a collider enters this object's trigger; if Tag is set, it raises only for
 * colliders whose object carries that tag.
 */
using UnityEngine;

[ComponentDescription(Name = "Redirect OnTrigger")]
public class RedirectOnTrigger : ComponentBase
{
    public EventPoint OnTrigger = new EventPoint();
    public string Tag = string.Empty;

    void OnTriggerEnter(Collider colliderInfo)
    {
        if (Tag != string.Empty)
        {
            if (colliderInfo.gameObject.tag == Tag)
                OnTrigger.Raise(gameObject);
        }
        else
        {
            OnTrigger.Raise(gameObject);
        }
    }
}
