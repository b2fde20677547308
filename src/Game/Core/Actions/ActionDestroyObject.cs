/*
 * Destroys the target GameObject, either immediately or at the end of the current frame through a
 * coroutine when Delayed is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ComponentDescription(Name = "Destroy Object")]
public class ActionDestroyObject : ActionBase
{
    public bool Delayed = true;

    protected override void DoActionImpl( GameObject sender )
    {
        if ( Delayed )
            StartCoroutine( Destroy_Routine( sender ) );
        else
            DestroyIt( sender );
    }

    IEnumerator Destroy_Routine( GameObject sender )
    {
        yield return new WaitForEndOfFrame();
        DestroyIt( sender );
    }

    /// <summary>
    /// Clears the inherited TargetObject reference before the object is destroyed.
    /// </summary>
    void DestroyIt( GameObject target )
    {
        TargetObject = null;
        GameObject.Destroy( target );
    }
}
