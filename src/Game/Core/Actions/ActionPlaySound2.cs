/*
 * Starts a named sound on a channel through the Sounds event system and tracks each returned id
 * until it reports that it has stopped. Triggering the action calls StartSound, and disabling the
 * component asks every tracked sound to stop. A stop event removes its id and raises
 * OnSoundStoped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[ComponentDescription(Name = "Play Sound 2", TargetUnused = true)]
public class ActionPlaySound2 : ActionBase, Sounds.ISoundPlaybackControl
{
    public EventPoint OnSoundStoped = new EventPoint();

    public string Channel;

    public int Repeats = 1;

    public bool AllowMultiple;

    public string Sound;

    /// <summary>
    /// Ids started here that haven't reported Stoped yet; CurrentSounds hands out a copy.
    /// </summary>
    private List<GuidWrapper> m_currentSounds = new List<GuidWrapper>();

    string[] Sounds.ISoundPlaybackControl.AvailableSounds
    {
        get
        {
            return new string[]{ Sound };
        }
    }


    GuidWrapper[] Sounds.ISoundPlaybackControl.CurrentSounds
    {
        get
        {
            return m_currentSounds.ToArray();
        }
    }

    void Sounds.ISoundPlaybackControl.StartSound()
    {
        if ( string.IsNullOrEmpty( Channel ) )
        {
            Debug.LogWarning( Logs.Fmt( "Attempt to play sound, but 'Channel' isn't specified on '{0}'", gameObject ) );
            return;
        }
        if ( string.IsNullOrEmpty( Sound ) )
        {
            Debug.LogWarning( Logs.Fmt( "Attempt to play sound, but 'Sound' isn't specified on '{0}'", gameObject ) );
            return;
        }

        // Without AllowMultiple, a new sound is refused while any earlier one is still tracked.
        if ( m_currentSounds.Count > 0 && !AllowMultiple  )
        {
            Debug.LogWarning( Logs.Fmt( "Attempt to play sound '{0}', but multiple sounds is not allowed on '{1}'", Sound, gameObject ) );
            return;
        }


        var request = new Sounds.StartSound{
            Channel = Channel,
            Sound = Sound,
            Repeats = Repeats
        };

        GuidWrapper guid = GEvents.FuncEvent<Sounds.StartSound,GuidWrapper>.Call( request );
        // Guards against adding the same id twice if it comes back again.
        if ( !m_currentSounds.Contains( guid ) )
            m_currentSounds.Add( guid );

        Sounds.SetSoundEventHandler.Call( guid, Sounds.SoundEvent.Stoped, () => {
            // Unity's overloaded == reports a destroyed component as null, so a stop that arrives
            // after destruction is ignored.
            if ( this == null )
                return;

            m_currentSounds.Remove( guid );
            OnSoundStoped.Raise( gameObject );
        } );
    }

    void Sounds.ISoundPlaybackControl.StopAll()
    {
        // Ids aren't removed here; removal happens only when each sound's stop callback runs.
        m_currentSounds.ForEach( ( guid ) =>
            {
                var request = new Sounds.StopSound{ Uid = guid };
                Utils.SafeActionEvent( request );
            } );
    }

    protected override void DoActionImpl( GameObject target )
    {
        ( (Sounds.ISoundPlaybackControl)this ).StartSound();
    }

    void OnDisable()
    {
        ( (Sounds.ISoundPlaybackControl)this ).StopAll();
    }
}
