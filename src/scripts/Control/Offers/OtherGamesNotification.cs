/*
 * Raises StartOtherGamesScene once, at the end of the object's first frame. The event is declared
 * as not requiring a handler, so raising it with no listener is allowed.
 */
using System.Collections;
using UnityEngine;

public class OtherGamesNotification : MonoBehaviour
{
    [GEvents.EventDescription(HandlerRequirement= GEvents.HandlerRequirementType.NotRequired)]
    public class StartOtherGamesScene : GEvents.ActionEvent<StartOtherGamesScene>
    {
    }

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        StartOtherGamesScene.Call();
    }
}
