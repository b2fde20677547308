/*
 * Raises OnPlay or OnStop whenever a configured clip on the BoneAnimation starts or stops playing.
 * Each frame, Update polls IsPlaying for every SoundForClip entry. Two flags per entry make each
 * transition fire once. The same event points are exposed through IEventsProvider under names
 * built from each clip's name.
 */
using System;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

public class SoundAnimationController : ComponentBase, IEventsProvider
{
    [Serializable]
    public class SoundForAnimationData
    {
        public AnimationClip Clip;
        public EventPoint OnPlay;
        public EventPoint OnStop;

        /// <summary>
        /// Starts in the stopped state, so a clip that is idle from the beginning raises no OnStop.
        /// </summary>
        internal bool m_eventStop = true;
        internal bool m_eventStart;
    }

    public SoundForAnimationData[] SoundForClip;
    #region EventPoints

    IList<EventPointDesc> IEventsProvider.EventPoints
    {
        get
        {
            var eventPoints = new List<EventPointDesc>();

            foreach (SoundForAnimationData data in SoundForClip)
            {
                eventPoints.Add(new EventPointDesc { Name = "OnPlay_[" + data.Clip.name + "]", EventPoint = data.OnPlay });
                eventPoints.Add(new EventPointDesc { Name = "OnStop_[" + data.Clip.name + "]", EventPoint = data.OnStop });
            }

            return eventPoints;
        }
    }

    #endregion
    #region CachedBehavriours

    private BoneAnimation m_boneAnim;
    private void Awake()
    {
        // Update reads m_boneAnim for every entry, so this lookup must be done first.
        m_boneAnim = GetComponent<BoneAnimation>();
    }
    #endregion
    private void Update()
    {
        foreach (SoundForAnimationData data in SoundForClip)
        {
            // OnPlay fires on the first frame playback is seen and cannot fire again until a stop
            // has been seen, and the reverse holds for OnStop.
            if (!m_boneAnim.IsPlaying(data.Clip.name))
            {                
                if (!data.m_eventStop)
                {
                    data.m_eventStop = true;
                    data.m_eventStart = false;
                    data.OnStop.Raise(gameObject);               
                }
            }
            else
            {                
                if(!data.m_eventStart)
                {
                    data.m_eventStart = true;
                    data.m_eventStop = false;
                    data.OnPlay.Raise(gameObject);
                }                 
            }
        }
    }   
}
