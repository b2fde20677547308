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

    public void Play(Action stopedCallback)
    {
        if (m_GuidWrappers.Count == 0 || AllowMultiple)
        {
            Sounds.StartSound s = new Sounds.StartSound();
            s.Channel = Channel;
            s.Sound = Sound;
            s.Repeats = Repeats;
            s.Volume = Volume;
            s.Pitch = Pitch;
            GuidWrapper GuidWrapper = Sounds.StartSound.Call(s);

            m_GuidWrappers.Add(GuidWrapper);
            Sounds.SetSoundEventHandler.Call((Guid)GuidWrapper, Sounds.SoundEvent.Stoped, () =>
            {
                if (this == null)
                    return;

                if (stopedCallback != null)
                    stopedCallback();

                m_GuidWrappers.Remove(GuidWrapper);
            });
        }
        else if (stopedCallback != null)
            throw new BrokenLogicException("Sound '{0}' already playing and stoped callback != null. Do not know what to do in this case", gameObject);
    }

    public bool IsPlaying 
    { 
        get { return m_GuidWrappers.Count > 0; } 
    }

    public void Stop()
    {
        if (m_GuidWrappers.Count == 0)
            return;

        List<GuidWrapper> uids = new List<GuidWrapper>(m_GuidWrappers);
        uids.ForEach(uid => Sounds.StopSound.Call(uid));
    }

    public Guid GuidWrapper
    {
        get { return (m_GuidWrappers.Count > 0) ? (Guid)m_GuidWrappers[0] : Guid.Empty; }
    }

    public Sounds.ISoundParametersControl GetParametersControl()
    {
        if (GuidWrapper == Guid.Empty)
            throw new Exception(Logs.Fmt("Can't obtain parameters control for sound that not is playing '{0}'", gameObject));

        return Sounds.GetSoundParametersControl.Call(GuidWrapper);
    }

    private void OnDisable()
    {
        try 
        {
            Stop();
        }
        catch(Exception)
        {
            m_GuidWrappers.Clear();
        }
    }
    #endregion

    #region Fields
    private List<GuidWrapper> m_GuidWrappers = new List<GuidWrapper>();
    #endregion
}
