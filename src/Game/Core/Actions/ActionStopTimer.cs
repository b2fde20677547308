/*
 * Sends the StopTimer message to the target, requiring a receiver.
 */
using UnityEngine;

public class ActionStopTimer : ActionBase
{
    protected override void DoActionImpl( GameObject target )
    {
        target.SendMessage( "StopTimer" );
    }
}
