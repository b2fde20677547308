/*
 * Stops the target's AudioSource, fading its volume linearly to zero over FadeTime seconds when
 * FadeTime is positive; without an AudioSource it sends AttemptToStopSound with AudioClip to the
 * target instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name = "Stop Sound")]
public class ActionStopSound : ActionBase
{
    public float FadeTime;

    public AudioClip AudioClip;

    protected override void DoActionImpl( GameObject sender )
    {
        var audioSource = sender.audio;
        if ( audioSource != null )
        {
            if ( FadeTime > 0.0f )
            {
                StartCoroutine( FadeAndStop_Routine( audioSource, FadeTime ) );
            }
            else
            {
                audioSource.Stop();
            }
        }
        else
        {
            sender.SendMessage( "AttemptToStopSound", AudioClip, SendMessageOptions.DontRequireReceiver );
        }
    }

    IEnumerator FadeAndStop_Routine( AudioSource source, float fadeTime )
    {
        float baseVolume = source.volume;
        float tt = fadeTime;
        do
        {
            tt -= Time.deltaTime;
            if ( tt < 0.0f ) tt = 0.0f;
            // Example: with fadeTime 2 and base volume 1, after 0.5 seconds tt is 1.5, so the
            // volume is 0.75.
            source.volume = tt / fadeTime * baseVolume;
            if ( tt > 0.0f ) yield return null;
        }
        while ( tt > 0.0f );

        source.Stop();
        // Restores the original volume so the next playback isn't silent.
        source.volume = baseVolume;
    }
}
