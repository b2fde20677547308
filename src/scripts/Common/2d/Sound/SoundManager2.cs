/*
 * Answers sound events raised through the event system, using handlers marked EventHandler. It
 * finds and adds SoundChannel2 components under this object and looks up sound entries across
 * every SoundsRegistry it has cached. StartSound records which channel returned each uid in
 * m_sounds, so later stop, info, event-handler and parameter requests are routed to that channel.
 * A SoundStoped event drops the record. The registry cache is filled on Awake and rebuilt when it
 * is empty or when a registry is enabled or disabled.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;

using static GEvents;
using UnityEngine;

#endregion

// ReSharper disable PossibleNullReferenceException
// ReSharper disable ConvertToConstant.Local

[RequireComponent(typeof(AutoSubscriber))]
public class SoundManager2 : MonoBehaviour
{
    /// <summary>
    /// Links a running sound session uid to the channel that started it.
    /// </summary>
    private class SoundEntry
    {
        public GuidWrapper Uid;
        public SoundChannel2 Channel;
    }

    #region Methods

    public SoundChannel2[] GetAllChannels()
    {
        return GetComponentsInChildren<SoundChannel2>();
    }

    [EventHandler]
    private SoundChannel2[] HandleGetChannels(Sounds.GetAllChannels ev)
    {
        return GetAllChannels();
    }

    [EventHandler]
    private SoundChannel2 HandleGetChannel(Sounds.GetChannel ev)
    {
        return FindNamedChannel(ev.Channel);
    }

    [EventHandler]
    private SoundChannel2 HandleAddChannel(Sounds.AddChannel ev)
    {
        SoundChannel2 ch = null;
        // A duplicate name only logs a warning and returns null. A new channel is added to this
        // object so that later name lookups find it.
        if (FindNamedChannel(ev.ChannelName) != null)
            Debug.LogWarning(Logs.Fmt("Sound channel '{0}' already exists", ev.ChannelName));
        else
        {
            ch = gameObject.AddComponent<SoundChannel2>();
            ch.ChannelName = ev.ChannelName;
        }
        return ch;
    }

    [EventHandler]
    private void HandleSetLoudestChannel(Sounds.SetLoudestChannel ev)
    {
        // A named channel gets m_overallVolume, and every other channel without IgnoreLoudest gets
        // AttenuationFactor as its absolute volume. With the default 0.15, those channels drop to
        // 0.15. An empty name puts all channels back to m_overallVolume.
        if (!string.IsNullOrEmpty(ev.Channel))
        {
            bool ok = false;
            SoundChannel2[] channelList = GetComponentsInChildren<SoundChannel2>();
            foreach(SoundChannel2 ch in channelList)
            {
                if (ch.ChannelName == ev.Channel)
                {
                    ok = true;
                    ch.Volume2 = m_overallVolume;
                }
                else
                if (!ch.IgnoreLoudest)
                    ch.Volume2 = AttenuationFactor;
            }

            // The exception comes after the other channels have already been attenuated.
            if (ok == false)
                throw new Exception(Logs.Fmt("Attempt to set '{0}' as loudest channel, but it is not exists !", ev.Channel));
        }
        else
        {
            foreach (SoundChannel2 channel in GetComponentsInChildren<SoundChannel2>())
                channel.Volume2 = m_overallVolume;
        }
    }

    [EventHandler]
    private void HandleStopChannel(Sounds.StopChannel ev)
    {
        // An unknown channel name is ignored silently.
        SoundChannel2 channel = Array.Find(GetAllChannels(), c=> c.ChannelName == ev.Channel);

        if (channel != null)
            channel.StopAll();
    }

    public void RefreshRegistries()
    {
        m_registries = new List<SoundsRegistry>(FindObjectsOfType(typeof(SoundsRegistry)) as SoundsRegistry[]);
    }

    private List<SoundsRegistry> GetRegistries()
    {
        // An empty cache triggers a new scene search on every call until a registry is found.
        if (m_registries == null || m_registries.Count == 0)
            RefreshRegistries();
        return m_registries;
    }

    public Sounds.SoundEntry[] GetAllEntries()
    {
        List<Sounds.SoundEntry> allEntries = new List<Sounds.SoundEntry>();
        GetRegistries().ForEach(reg => allEntries.AddRange(reg.SoundEntries));
        return allEntries.ToArray();
    }

    public Sounds.SoundEntry GetEntry(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        Sounds.SoundEntry entry = null;
        // The first registry in list order that has the name wins, so entries with the same name
        // in later registries are never returned.
        foreach(var reg in GetRegistries())
        {
            if ((entry = reg.SoundEntries.Find(e => e.Name == name)) != null)
                break;
        }
        return entry;
    }

    [EventHandler]
    private Sounds.SoundEntry[] HandleGetAllSoundEntries(Sounds.GetAllSoundEntries ev)
    {
        return GetAllEntries();
    }

    [EventHandler]
    private Sounds.SoundEntry HandleGetSoundEntry(Sounds.GetSoundEntry ev)
    {
        return GetEntry(ev.Name);
    }
    
    [EventHandler]
    private GuidWrapper HandleStartSound(Sounds.StartSound ev)
    {
        GuidWrapper uid = GuidWrapper.Empty;

        // With zero repeats the sound is not started and the empty uid is returned. Other counts,
        // negative ones included, go to the channel unchanged.
        if (ev.Repeats != 0)
        {
            if (string.IsNullOrEmpty(ev.Channel))
            {
                Debug.LogWarning("Call SoundCalls.PlaySingle, but channel isn't specified !");
            }
            else
            {
                SoundChannel2 ch = FindNamedChannel(ev.Channel);
                if (ch == null)
                {
                    Debug.LogWarning(Logs.Fmt("Named sound channel '{0}' isn't found.", ev.Channel));
                }
                else
                {
                    uid = GuidWrapper.Wrap(ch.StartSound(ev.Sound, ev.Volume, ev.Pitch, ev.Repeats));
                    if (uid.IsEmpty)
                    {
                        Debug.LogWarning(Logs.Fmt("Sound session not started on '{0}' for '{1}'", ch.ChannelName, ev.Sound));
                        return GuidWrapper.Empty;
                    }

                    // A uid is recorded at most once, so a repeated uid from a channel does not
                    // create a second entry.
                    if (!m_sounds.Exists(entry => entry.Uid == uid))
                        m_sounds.Add( new SoundEntry() { Uid = uid, Channel = ch } );
                }
            }
        }
        else
            Debug.LogWarning(Logs.Fmt("Call Sound.StartSound '{0}', but repeats is 0 - sound isn't started", ev.Sound));

        return uid;
    }

    [EventHandler]
    private void HandleSoundStoped(Sounds.SoundStoped ev)
    {
        m_sounds.RemoveAll(entry => (entry.Uid == ev.Uid));
    }

    /// <summary>
    /// Throws ArgumentException for a uid that was never recorded or that has already been removed
    /// by a SoundStoped event.
    /// </summary>
    private SoundChannel2 GetChannelOfSound(Guid uid)
    {
        SoundEntry  entry = m_sounds.Find(e => e.Uid == uid);
        SoundChannel2 ch  = (entry != null) ? entry.Channel : null;

        if (ch == null)
            throw new ArgumentException(string.Format("Attempt to stop sound '{0}', but manager don't know their channel", uid));

        return ch;
    }

    [EventHandler]
    private void HandleStopSound(Sounds.StopSound ev)
    {
        // An empty uid returns quietly, whereas an unknown non-empty uid throws in
        // GetChannelOfSound.
        if (ev.Uid == Guid.Empty)
            return;

        SoundChannel2 ch = GetChannelOfSound(ev.Uid);
        ch.StopSound(ev.Uid);
    }

    [EventHandler]
    private void SetSoundEventHandler(Sounds.SetSoundEventHandler ev)
    {
        if (ev.Uid == Guid.Empty)
        {
            Debug.LogWarning(Logs.Fmt("Attempt to set event handler '{0}' on not started sound session", ev.Event));
            return;
        }

        SoundChannel2 ch = GetChannelOfSound(ev.Uid);
        ch.SetSoundEventHandler(ev.Uid, ev.Event, ev.Handler);
    }

    [EventHandler]
    private Sounds.SoundInfo HandleGetSoundInfo(Sounds.GetSoundInfo ev)
    {
        Sounds.SoundInfo si = null;
        if (ev.Uid == Guid.Empty)
        {
            Debug.LogWarning("Attempt to get sound info on not started sound session");
        }
        else
        {
            SoundChannel2 ch = GetChannelOfSound(ev.Uid);
            si = ch.GetInfo(ev.Uid);
        }
        return si;
    }

    [EventHandler]
    private Sounds.ISoundParametersControl HandleGetSoundParametersControl(Sounds.GetSoundParametersControl ev)
    {
        Sounds.ISoundParametersControl spc = null;
        if (ev.Uid == Guid.Empty)
        {
            Debug.LogWarning("Attempt to get sound parameters control on not started sound session");
        }
        else
        {
            SoundChannel2 ch = GetChannelOfSound(ev.Uid);
            spc = ch.GetParametersControl(ev.Uid);
            // A null result is only logged and then returned to the caller.
            if (spc == null)
            {
                Debug.LogWarning( Logs.Fmt("Channel return NULL for GetParametersControl. Possible sound '{0}' is already stoped", ev.Uid));
            }
        }
        return spc;
    }

    private SoundChannel2 FindNamedChannel(string channelName)
    {
        return Array.Find(GetComponentsInChildren<SoundChannel2>(), c => c.ChannelName == channelName);
    }

    private void Awake()
    {
        RefreshRegistries();
    }
    #endregion

    #region Fields
    private List<SoundEntry> m_sounds = new List<SoundEntry>();
    private List<SoundsRegistry> m_registries;
    public AudioClip DefaultSound;
    /// <summary>
    /// This is the absolute volume given to non-loudest channels, not a multiplier on their current
    /// volume.
    /// </summary>
    public float AttenuationFactor = 0.15f;
    /// <summary>
    /// Nothing in this class changes this value from 1.
    /// </summary>
    private float  m_overallVolume = 1f;
    #endregion
}
