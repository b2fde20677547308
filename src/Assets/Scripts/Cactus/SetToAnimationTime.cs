/*
 * On start, plays the legacy animation's default clip at speed 0 from time 0, waits to the end of
 * that frame, then restores speed 1 and stops it.
 */
using System.Collections;
using UnityEngine;

public class SetToAnimationTime : MonoBehaviour
{

    private IEnumerator Start()
    {
        if (animation != null && animation.clip != null)
        {
            animation[animation.clip.name].speed = 0f;
            animation.Play(animation.clip.name);
            animation[animation.clip.name].normalizedTime = 0f;
            yield return new WaitForEndOfFrame();
            animation[animation.clip.name].speed = 1f;
            animation.Stop();
        }
    }
}
