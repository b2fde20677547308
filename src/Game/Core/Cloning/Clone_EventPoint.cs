/*
 * Clones an EventPoint by cloning each attached action onto the host, so the copy refers to new
 * components on the new object rather than to the source's actions.
 */
using UnityEngine;
using System.Collections.Generic;


namespace InteractiveFramework.Cloning
{
    public class Clone_EventPoint : FieldCloningMethod<EventPoint>
    {
        public override EventPoint Clone( EventPoint source, EventPoint destination, GameObject host )
        {
            destination.AttachedActions = new List<ActionBase>();
            foreach ( ActionBase action in source.AttachedActions )
            {
                ActionBase cloned = (ActionBase)CloneUtils.CloneComponent( host, action );
                destination.AttachedActions.Add( cloned );
            }
            
            return destination;
        }
    }
}
