/*
 * Declares the sound system's request and notification events as GEvents event types. Each request
 * carries its parameters as fields, and most have a static Call that fills them and dispatches
 * through GEvents. FuncEvent types return a value from the handler, while ActionEvent types return
 * nothing. Requests are marked as requiring a handler, while SoundStarted and SoundStoped, which
 * SoundChannel2 raises, are not.
 */
using System;
using UnityEngine;

namespace Sounds
{
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetAllSoundEntries: GEvents.FuncEvent<GetAllSoundEntries, SoundEntry[]> 
    { }
    
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetSoundEntry: GEvents.FuncEvent<GetSoundEntry, SoundEntry> 
    {
        public string Name = null;

        /// <summary>
        /// Returns whatever the registered handler finds for the name; SoundChannel2.StartSound
        /// treats a null result as an unknown entry.
        /// </summary>
        public static SoundEntry Call(string name)
        {
            var e = new GetSoundEntry {Name = name};
            return GEvents.FuncEvent<GetSoundEntry, SoundEntry>.Call(e);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StartSound: GEvents.FuncEvent<StartSound, GuidWrapper> 
    {
        public string Channel = null;
        public string Sound = null;
        public float Volume = 1.0f;
        public float Pitch = 1.0f;
        public int Repeats = 1;

        /// <summary>
        /// Uses the field defaults (volume 1, pitch 1, one repeat) and discards the returned
        /// playback id.
        /// </summary>
        public static void Call(string channel, string sound)
        {
            var e = new StartSound {Channel = channel, Sound = sound};
            GEvents.FuncEvent<StartSound, GuidWrapper>.Call(e);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StopSound: GEvents.ActionEvent<StopSound> 
    {
        public GuidWrapper Uid;

        public static void Call(GuidWrapper uid)
        {
            var e = new StopSound {Uid = uid};
            GEvents.ActionEvent<StopSound>.Call(e);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class SetSoundEventHandler: GEvents.ActionEvent<SetSoundEventHandler> 
    {
        public Guid Uid;
        public SoundEvent Event;
        public object Param = null;
        public Action Handler = null;

        /// <summary>
        /// This helper leaves Param null.
        /// </summary>
        public static void Call(Guid uid, SoundEvent eventType, Action handler)
        {
            var e = new SetSoundEventHandler {Uid = uid, Event = eventType, Handler = handler};
            GEvents.ActionEvent<SetSoundEventHandler>.Call(e);
        }
    }

    /// <summary>
    /// Filled by SoundChannel2.GetInfo: the entry name and true while the playback is active,
    /// otherwise an empty name and false.
    /// </summary>
    public class SoundInfo
    {
        public string EntryName;
        public bool IsPlayed;

        public override string ToString()
        {
            return Logs.Fmt("Sound ({0}): played = {1}", EntryName, IsPlayed);
        }
    }
    
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetSoundInfo: GEvents.FuncEvent<GetSoundInfo, SoundInfo> 
    {
        public Guid Uid = Guid.Empty;

        public static SoundInfo Call(Guid uid)
        {
            var e = new GetSoundInfo {Uid = uid};
            return GEvents.FuncEvent<GetSoundInfo, SoundInfo>.Call(e);
        }
    }
    
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetSoundParametersControl: GEvents.FuncEvent<GetSoundParametersControl, ISoundParametersControl> 
    {
        public Guid Uid = Guid.Empty;

        public static ISoundParametersControl Call(Guid uid)
        {
            var e = new GetSoundParametersControl {Uid = uid};
            return GEvents.FuncEvent<GetSoundParametersControl, ISoundParametersControl>.Call(e);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetAllChannels: GEvents.FuncEvent<GetAllChannels, SoundChannel2[]> 
    {}
    
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetChannel: GEvents.FuncEvent<GetChannel, SoundChannel2> 
    {
        public string Channel;
        
        public static SoundChannel2 Call(string channelName)
        {
            var e = new GetChannel {Channel = channelName};
            return GEvents.FuncEvent<GetChannel, SoundChannel2>.Call(e);
        }
    }

    /// <summary>
    /// Has no Call helper, so the event must be built and dispatched directly.
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class AddChannel: GEvents.FuncEvent<AddChannel, SoundChannel2> 
    {
        public string ChannelName;
    }
    
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StopChannel: GEvents.ActionEvent<StopChannel> 
    {
        public string Channel;

        public static void Call(string channel)
        {
            var e = new StopChannel {Channel = channel};
            GEvents.ActionEvent<StopChannel>.Call(e);
        }
    }
    
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class SetLoudestChannel: GEvents.ActionEvent<SetLoudestChannel> 
    {
        public string Channel;

        public static void Call(string channelName)
        {
            var e = new SetLoudestChannel {Channel = channelName};
            GEvents.ActionEvent<SetLoudestChannel>.Call(e);
        }
    }
    
    /// <summary>
    /// Raised by SoundChannel2 when a playback is registered, before its clip starts.
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class SoundStarted: GEvents.ActionEvent<SoundStarted> 
    {
        public string Channel = null;
        public Guid Uid = Guid.Empty;
    }
    
    /// <summary>
    /// Raised by SoundChannel2 after the fade ends and the playback's Stoped handlers have run.
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class SoundStoped: GEvents.ActionEvent<SoundStoped> 
    {
        public string Channel = null;
        public Guid Uid = Guid.Empty;
    }
}
