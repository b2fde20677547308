/*
 * Sets the target GameObject active or inactive per Activate, ignoring a null target.
 */
using UnityEngine;

[ComponentDescription(Name = "Change Active")]
public class ActionChangeActive : ActionBase
{
    public bool Activate = true;

    protected override void DoActionImpl( GameObject target )
    {
        if ( target != null )
            target.SetActive( Activate );
    }
}
