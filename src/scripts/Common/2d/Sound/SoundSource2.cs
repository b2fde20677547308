/*
 * Starts a configured sound through the Sounds.StartSound event and keeps the uid of each session
 * it started. Every Play registers a Stoped handler that runs the optional callback and removes
 * the uid, so IsPlaying and Uid reflect only sessions not yet reported stopped. Disabling the
 * component stops them all.
 */
#region Usings
using System;
using System.Collections.Generic;

using UnityEngine;
#endregion

 

public class SoundSource2: MonoBehaviour
{
    public string Channel;
    public string Sound;
    public bool PlayOnStart;
    public bool AllowMultiple;
    public int    Repeats = 1;
    public float  Pitch   = 1f;
    public float  Volume  = 1f;

    #region Methods

    public override string ToString()
    {
        return Logs.Fmt("Sound Source 2: {0}", Sound);
    }

    private void Start()
    {
        if (PlayOnStart)
            Play();
    }

    public void Play()
    {
        Play(null);
    }

    public void Play(Action stoppedCallback)
    {
        // Without AllowMultiple, a Play while a session is running is ignored, unless a stop
        // callback is given, in which case it throws.
        if (m_uids.Count == 0 || AllowMultiple)
        {
            Sounds.StartSound s = new Sounds.StartSound();
            s.Channel = Channel;
            s.Sound = Sound;
            s.Repeats = Repeats;
            s.Volume = Volume;
            s.Pitch = Pitch;
            GuidWrapper uid = Sounds.StartSound.Call(s);

            m_uids.Add(uid);
            Sounds.SetSoundEventHandler.Call(uid, Sounds.SoundEvent.Stoped, () =>
            {
                // A destroyed Unity object compares equal to null, so the handler does nothing
                // once this component is gone.
                if (this == null)
                    return;

                if (stoppedCallback != null)
                    stoppedCallback();

                m_uids.Remove(uid);
            });
        }
        else if (stoppedCallback != null)
            throw new BrokenLogicException("Sound '{0}' already playing and stoped callback != null. Do not know what to do in this case", gameObject);
    }

    public bool IsPlaying 
    { 
        get { return m_uids.Count > 0; } 
    }

    public void Stop()
    {
        if (m_uids.Count == 0)
            return;

        // Iterates over a copy because each stop can fire the Stoped handler, which removes uids
        // from m_uids.
        List<GuidWrapper> uids = new List<GuidWrapper>(m_uids);
        uids.ForEach(uid => Sounds.StopSound.Call(uid));
    }

    public Guid Uid
    {
        // Returns the oldest session still tracked.
        get { return (m_uids.Count > 0) ? m_uids[0] : Guid.Empty; }
    }

    public Sounds.ISoundParametersControl GetParametersControl()
    {
        if (Uid == Guid.Empty)
            throw new Exception(Logs.Fmt("Can't obtain parameters control for sound that not is playing '{0}'", gameObject));

        return Sounds.GetSoundParametersControl.Call(Uid);
    }

    private void OnDisable()
    {
        try 
        {
            Stop();
        }
        catch(Exception)
        {
            // If stopping throws, for example because the manager no longer knows a uid, the list
            // is cleared so IsPlaying turns false.
            m_uids.Clear();
        }
    }
    #endregion

    #region Fields
    private List<GuidWrapper> m_uids = new List<GuidWrapper>();
    #endregion
}
