/*
 * Stops sounds tracked by each ISoundPlaybackControl on the target: all of them, or only ids whose
 * info shows them playing with an entry name equal to Sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name = "Stop Sound2")]
public class ActionStopSound2 : ActionBase
{
    public bool StopAll = false;

    public string Sound = string.Empty;

    protected override void DoActionImpl( GameObject target )
    {
        if ( !StopAll )
        {
            // Ids are gathered first and deduplicated, so a sound listed by two controls is
            // stopped once.
            var guidsToStop = new List<GuidWrapper>();

            foreach ( var interf in target.GetAllInterfaces<Sounds.ISoundPlaybackControl>() )
            {
                foreach ( GuidWrapper guid in interf.CurrentSounds )
                {
                    var info = Sounds.GetSoundInfo.Call( guid );
                    if ( info.IsPlayed && info.EntryName == Sound && !guidsToStop.Contains( guid ) )
                        guidsToStop.Add( guid );
                }
            }

            guidsToStop.ForEach( Sounds.StopSound.Call );
        }
        else
        {
            foreach ( var interf in target.GetAllInterfaces<Sounds.ISoundPlaybackControl>() )
                interf.StopAll();
        }
    }
}
