/*
 * Plays named sound entries on one GameObject by pairing each playback with a pooled
 * SoundProcessor that owns an AudioSource and a step-by-step enumerator. StartSound looks the
 * entry up through GetSoundEntry and applies the channel's single-sound and duplication rules. It
 * then initializes a free processor and hands it to one shared coroutine that advances every
 * active processor once per frame. When a processor's enumerator ends, it raises SoundStoped,
 * resets its uid and is pushed back onto the free stack for reuse. Callers hold only the playback
 * Guid, which the stop, info, handler and parameter methods use to find the live processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sounds;
using UnityEngine;


public class SoundChannel2 : MonoBehaviour
{
    public string ChannelName = "SoundChannel";
    public float FadeTime = 1.5f;
    /// <summary>
    /// When false and the entry is already playing, StartSound returns the existing playback's uid
    /// instead of starting a second copy. It is not consulted when IsSingleSound is set.
    /// </summary>
    public bool AllowSoundsDuplication;
    /// <summary>
    /// When true, starting a different entry fades out every current playback first, while starting
    /// the entry that is already playing just returns its uid.
    /// </summary>
    public bool IsSingleSound;
    public bool IgnoreLoudest;

    bool m_processingIsStarted;
    /// <summary>
    /// Idle processors, each keeping the AudioSource it was created with; the pool only grows,
    /// since sources are added to the GameObject and never removed.
    /// </summary>
    Stack<SoundProcessor> m_free = new Stack<SoundProcessor>();
    /// <summary>
    /// Processors with an active enumerator; Processing_Routine removes them once their enumerator
    /// ends.
    /// </summary>
    List<SoundProcessor> m_processed = new List<SoundProcessor>();
    float m_volume1 = 1.0f;
    float m_volume2 = 1.0f;

    /// <summary>
    /// Reuses a pooled processor when one exists; otherwise it adds a new non-looping AudioSource
    /// to this GameObject that does not play on awake.
    /// </summary>
    SoundProcessor GetFreeProcessor()
    {
        SoundProcessor processor = null;

        if (m_free.Count == 0)
        {
            processor = new SoundProcessor(this);
            processor.Source = gameObject.AddComponent<AudioSource>();
            processor.Source.playOnAwake = false;
            processor.Source.loop = false;
        }
        else
        {
            processor = m_free.Pop();
        }

        return processor;
    }

    SoundProcessor GetProcessed(Guid playbackUid)
    {
        return m_processed.Find(processor => { return processor.PlaybackUid == playbackUid; });
    }

    /// <summary>
    /// Returns Guid.Empty when the entry is not found. Example with IsSingleSound: if A is playing
    /// and A is requested, A's uid comes back and nothing restarts; if B is requested instead, A
    /// starts fading over FadeTime while B starts on a fresh or pooled processor. repeats goes to
    /// SoundProcessor.Processing: negative plays until stopped, zero ends at once without playing,
    /// and positive plays that many clips.
    /// </summary>
    public Guid StartSound(string entry, float volume, float pitch, int repeats)
    {
        SoundEntry sound = GetSoundEntry.Call(entry);
        if (sound == null) { return Guid.Empty; }

        Guid playbackUid = Guid.Empty;

        if (IsSingleSound)
        {
            SoundProcessor existingProcessor = m_processed.Find(proc => { return proc.Sound == sound; });

            if (existingProcessor != null)
            {
                playbackUid = existingProcessor.PlaybackUid;
            }
            else
            {
                StopAll();
            }
        }
        else
        {
            if (!AllowSoundsDuplication)
            {
                SoundProcessor existingProcessor = m_processed.Find(proc => { return proc.Sound == sound; });

                if (existingProcessor != null)
                {
                    playbackUid = existingProcessor.PlaybackUid;
                }
            }
        }

        // An empty uid here means no existing playback was reused, so a new one starts.
        if (playbackUid == Guid.Empty)
        {
            SoundProcessor processor = GetFreeProcessor();
            processor.InitializeProcessor(sound, volume, pitch, repeats);
            StartProcess(processor);
            playbackUid = processor.PlaybackUid;
        }
    
        return playbackUid;
    }

    /// <summary>
    /// The event is raised right after registration, but the clip itself starts only when
    /// Processing_Routine first steps the processor. The coroutine runs only while something is
    /// active, so it is started here whenever it has ended.
    /// </summary>
    void StartProcess(SoundProcessor processor)
    {
        m_processed.Add(processor);
    
        var startedEvent = new SoundStarted {Channel = ChannelName, Uid = processor.PlaybackUid};
        GEvents.ActionEvent<SoundStarted>.Call(startedEvent);

        if (!m_processingIsStarted)
        {
            m_processingIsStarted = true;
            StartCoroutine(Processing_Routine());
        }
    }

    /// <summary>
    /// Unknown or finished uids are ignored. Stopping only sets a flag; the fade and SoundStoped
    /// happen on later steps.
    /// </summary>
    public void StopSound(Guid playbackUid)
    {
        SoundProcessor processor = GetProcessed(playbackUid);

        if (processor != null)
        {
            processor.Stop(FadeTime);
        }
    }

    public void StopAll()
    {
        m_processed.ForEach(processor => { processor.Stop(FadeTime); });
    }

    #region Info
    public SoundInfo GetInfo(Guid playbackUid)
    {
        SoundInfo info = new SoundInfo();
        SoundProcessor processor = GetProcessed(playbackUid);

        if (processor != null)
        {
            info.EntryName = processor.Sound.Name;
            info.IsPlayed = true;
        }
        else
        {
            info.EntryName = string.Empty;
            info.IsPlayed = false;
        }
        
        return info;
    }

    /// <summary>
    /// Returns null for unknown uids. The returned control stays tied to this one playback and
    /// refuses access once the processor is reused.
    /// </summary>
    public ISoundParametersControl GetParametersControl(Guid playbackUid)
    {
        SoundProcessor processor = GetProcessed(playbackUid);

        return (processor != null) ? new SoundParametersControl(processor) : null;
    }
    #endregion

    #region Handlers
    /// <summary>
    /// Handlers are kept per playback and cleared when it ends. Only SoundEvent.Stoped handlers are
    /// ever invoked, right before SoundStoped is raised.
    /// </summary>
    public void SetSoundEventHandler(Guid playbackUid, SoundEvent eventType, Action handler)
    {
        SoundProcessor processor = GetProcessed(playbackUid);

        if (processor != null)
        {
            processor.EventHandlers.Add(new KeyValuePair<SoundEvent, Action>(eventType, handler));
        }
    }
    #endregion

    #region Private members
    #region SoundProcessor
    /// <summary>
    /// Owns one AudioSource across many playbacks. InitializeProcessor must only be called while
    /// the processor is idle (no enumerator set), which holds for processors taken from the free
    /// stack because ClearProcessing ran when their last playback ended.
    /// </summary>
    class SoundProcessor
    {
        public AudioSource Source;
        public SoundEntry Sound;
        public Guid PlaybackUid;
        public List<KeyValuePair<SoundEvent, Action>> EventHandlers = new List<KeyValuePair<SoundEvent, Action>>();

        SoundChannel2 m_channel;
        System.Collections.IEnumerator m_currentProcess;
        bool m_isStopped;
        float m_baseVolume;
        float m_basePitch;
        float m_fadeTime;

        public SoundProcessor(SoundChannel2 channel)
        {
            m_channel = channel;
        }

        public float Volume
        {
            get { return m_baseVolume; }
            set
            {
                // Only this setter clamps to 0..1; InitializeProcessor stores volume *
                // sound.Volume as given.
                m_baseVolume = Mathf.Clamp01(value);
                UpdateVolume();
            }
        }

        public float Pitch
        {
            get { return m_basePitch; }
            set
            {
                m_basePitch = value;
                // The entry's own pitch scales the requested one, so entry pitch 1.2 and value 0.5
                // give 0.6.
                Source.pitch = Sound.Pitch * value;
            }
        }

        float TargetVolume
        {
            // Channel volume is Volume1 * Volume2, so a 0.8 base with channel volumes 0.5 and 0.5
            // gives 0.2.
            get { return m_baseVolume * m_channel.Volume; }
        }

        public void InitializeProcessor(SoundEntry sound, float volume, float pitch, int repeats)
        {
            if (m_currentProcess != null)
            {
                throw new BrokenLogicException("Can't initialize already Sound Process that is currently is worked .");
            }
        
            m_baseVolume = volume * sound.Volume;
            m_basePitch = pitch;
            PlaybackUid = Guid.NewGuid();
            Sound = sound;
            
            Source.Stop();
            Source.loop = false;
            Source.clip = null;
            Source.volume = TargetVolume;
            Source.pitch = sound.Pitch * pitch;
            Source.time = 0;
            m_isStopped = false;
        
            // Only creates the enumerator; none of its code runs until the first ProcessStep.
            m_currentProcess = Processing(repeats);
        }

        public void Stop(float fadeTime)
        {
            m_fadeTime = fadeTime;
            m_isStopped = true;
        }

        public void UpdateVolume()
        {
            Source.volume = TargetVolume;
        }

        /// <summary>
        /// Returns false once the enumerator has finished or none is set, which is what tells
        /// Processing_Routine to return the processor to the pool.
        /// </summary>
        public bool ProcessStep()
        {
            return (m_currentProcess != null) ? m_currentProcess.MoveNext() : false;
        }
    
        System.Collections.IEnumerator Processing(int repeatsCount)
        {
            int repeat = 0;

            do 
            {
                // A negative count with exactly one clip uses the AudioSource's own looping
                // instead of restarting the clip each time.
                if (repeatsCount < 0 && Sound.Clips.Count == 1) // single looped clip
                {
                    Source.Stop();
                    Source.clip = Sound.Clips[0];
                    Source.time = 0;
                    Source.loop = true;
                    Source.Play();

                    while (!m_isStopped)
                    {
                        yield return null;
                    }

                    Source.loop = false;
                }
                else
                {
                    Func<bool> continueLoop = () => 
                    { 
                        return (repeatsCount >= 0) ? (repeat < repeatsCount) : true; 
                    };

                    Func<AudioSource, bool> isPlaying = s => 
                    { 
                        // With exactly one repeat, the source's playing state ends the wait.
                        // Otherwise a clip counts as done when its playback time reaches its
                        // length, so the next clip can start.
                        return (repeatsCount == 1) ? s.isPlaying : (s.time < s.clip.length);
                    };
                    
                    while (continueLoop() && !m_isStopped)
                    {
                        Source.Stop();
                        Source.clip = Sound.NextClip;
                        Source.time = 0;
                        Source.Play();
                        
                        while (isPlaying(Source) && !m_isStopped)
                        {
                            yield return null;
                        }
                        
                        // Negative counts never advance repeat, so continueLoop stays true until
                        // Stop. Example: repeats 3 plays NextClip three times, with repeat going
                        // 1, 2, 3.
                        if (repeatsCount > 0)
                        {
                            ++repeat;
                        }
                    }
                }
            } // do
            while (false);
            
            // Fades only when the sound was stopped mid-clip and a positive fade time was given.
            // The fade is capped by what remains of the clip: FadeTime 1.5 at 3.2 s into a 4 s
            // clip fades over 0.8 s, and after a 0.2 s frame t is 0.6, so volume is 0.75 of
            // target.
            if (m_isStopped && Source.isPlaying && (Source.time < Source.clip.length) && (m_fadeTime > 0))
            {
                float fadeTime = Mathf.Min(m_fadeTime, Source.clip.length - Source.time);
                float t = fadeTime;

                do 
                {
                    t -= Time.deltaTime;

                    if (t < 0) { t = 0; }

                    float attenuation = t / fadeTime;
                    // Recomputing from TargetVolume on each frame keeps Volume and channel volume
                    // changes applying during the fade.
                    Source.volume = TargetVolume * attenuation;  
                
                    if (t > 0) { yield return null; }
                } 
                while (t > 0 && Source.isPlaying);
            }

            m_isStopped = false;
            Source.Stop();

            // Runs before ClearProcessing, since that empties the handler list and resets the uid
            // that the event reports.
            EventHandlers.ForEach(handlerEntry =>
                {
                    if ((handlerEntry.Key == SoundEvent.Stoped) && (handlerEntry.Value != null))
                    {
                        handlerEntry.Value();
                    }
                });

            var stopedEvent = new SoundStoped {Channel = m_channel.ChannelName, Uid = PlaybackUid};
            GEvents.ActionEvent<SoundStoped>.Call(stopedEvent);
            // Resetting PlaybackUid here is what makes GetProcessed, GetInfo and existing
            // parameter controls treat this playback as over.
            ClearProcessing();
        }

        void ClearProcessing()
        {
            m_currentProcess = null;
            PlaybackUid = Guid.Empty;
            EventHandlers.Clear();
            m_isStopped = false;
            m_fadeTime = 0;
        }
    }
    #endregion

    #region SoundParametersControl
    /// <summary>
    /// Holds a weak reference plus the uid of the playback it was created for. This way it neither
    /// keeps the processor alive nor controls a later playback that reuses the same processor.
    /// </summary>
    class SoundParametersControl : ISoundParametersControl
    {
        WeakReference m_processor;
        Guid m_playbackUid;

        public SoundParametersControl(SoundProcessor processor)
        {
            m_playbackUid = processor.PlaybackUid;
            m_processor = new WeakReference(processor);
        }

        float ISoundParametersControl.Volume
        {
            get { return Processor.Volume; } 
            set { Processor.Volume = value; }
        }
        
        float ISoundParametersControl.Pitch
        {
            get { return Processor.Pitch; } 
            set { Processor.Pitch = value; }
        }

        Guid ISoundParametersControl.Uid
        {
            get { return m_playbackUid; }
        }

        bool ISoundParametersControl.IsPlaying
        {
            get
            {
                return m_processor.IsAlive && ((SoundProcessor)m_processor.Target).PlaybackUid == m_playbackUid;
            }
        }

        SoundProcessor Processor
        {
            get
            {
                if (!m_processor.IsAlive)
                {
                    throw new InvalidOperationException("Attempt to access to destroyed SoundProcessor object !");
                }

                var proc = (SoundProcessor)m_processor.Target;
                
                // A pooled processor gets a new uid on each playback, so a mismatch means this
                // handle's playback has already ended.
                if (proc.PlaybackUid != m_playbackUid)
                {
                    throw new InvalidOperationException(Logs.Fmt("Attempt to access to finalized sound session (sound is stoped). Sound uid '{0}' is invalid", m_playbackUid));
                }

                return proc;
            }
        }
    }
    #endregion

    /// <summary>
    /// Each pass steps every active processor once and moves finished ones to the free stack inside
    /// the same RemoveAll. The routine exits when none remain, clearing the flag so that
    /// StartProcess restarts it.
    /// </summary>
    System.Collections.IEnumerator Processing_Routine()
    {
        m_processingIsStarted = true;

        while(m_processed.Count > 0)
        {
            m_processed.RemoveAll(processor => 
            {
                bool freeProcessor = !processor.ProcessStep();

                if (freeProcessor)
                {   
                    m_free.Push(processor);
                }

                return freeProcessor;
            });
            yield return null;
        }

        m_processingIsStarted = false;
    }

    void UpdateVolume()
    {
        m_processed.ForEach(p => { p.UpdateVolume(); });
    }

    float Volume
    {
        get { return m_volume1 * m_volume2; }
    }

    /// <summary>
    /// Setting either channel volume pushes the new product to every active AudioSource at once.
    /// </summary>
    public float Volume1
    {
        get { return m_volume1; } 
        set 
        { 
            m_volume1 = value;
            UpdateVolume();
        }
    }
        
    public float Volume2
    {
        get { return m_volume2; } 
        set 
        { 
            m_volume2 = value;
            UpdateVolume();
        }
    }
    #endregion
}
