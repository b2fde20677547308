/*
 * Logs Text together with the object the action was triggered for.
 */
using UnityEngine;

[ComponentDescription(Name = "Text to Log")]
public class ActionToLog : ActionBase
{
    public string Text = "text";

    protected override void DoActionImpl( GameObject sender )
    {
        Debug.Log( Logs.Fmt( "from '{0}': '{1}'", sender, Text ) );
    }
}
