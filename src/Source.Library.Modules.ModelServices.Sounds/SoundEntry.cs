/*
 * Describes one sound entry: its clips, its base volume and pitch, and how successive clips are
 * chosen. NextClip returns the single clip directly when there is one, and draws from a lazily
 * built cyclic or random generator when there are several. When no clip is produced, it falls back
 * to the DefaultSound of the SoundManager2 found in the scene.
 */
using System;
using System.Collections.Generic;

namespace Sounds
{
    [Serializable]
    public class SoundEntry
    {
        public string Name;
        public string Description;
        public List<UnityEngine.AudioClip> Clips;
        public float Volume = 1.0f;
        public float Pitch = 1.0f;

        public SequenceModeType SequenceMode = SequenceModeType.Random;
        public EditorState EdState = new EditorState();

        /// <summary>
        /// Cycles over Clips without end; with three clips it yields indices 0, 1, 2, 0, 1 and so
        /// on. The last index is re-read on each step.
        /// </summary>
        System.Collections.Generic.IEnumerator<UnityEngine.AudioClip> CreateSequenceGenerator()
        {
            int index = 0;
            
            while (true)
            {
                UnityEngine.AudioClip clip = Clips[index];
                yield return clip;

                int lastIndex = Clips.Count - 1;
                index = (index == lastIndex) ? 0 : (index + 1);
            }
        }
        
        /// <summary>
        /// Built once on first use, so the SequenceMode in effect at that moment is the one kept.
        /// </summary>
        Func<UnityEngine.AudioClip> GetNextClipGenerator()
        {
            if (m_nextClipGenerator == null)
            {
                switch (SequenceMode)
                {
                    case SequenceModeType.Sequentially: 
                    {
                        var generator = CreateSequenceGenerator();
                        m_nextClipGenerator = () =>
                            {
                                if (!generator.MoveNext())
                                {
                                    throw new Exception("Fail to gen next clip");
                                }
                                return generator.Current;
                            };
                        break;
                    }

                    case SequenceModeType.Random:
                        m_nextClipGenerator = Randomizer.CreateRandomGenerator(Clips);
                        break;
                }
            } // if (m_nextClipGenerator == null)
            
            return m_nextClipGenerator;
        }

        /// <summary>
        /// Not serialized, so a deserialized entry rebuilds its generator on first use.
        /// </summary>
        [NonSerialized]
        Func<UnityEngine.AudioClip> m_nextClipGenerator = null;
        UnityEngine.AudioClip m_current = null;
        
        public enum SequenceModeType
        {
            Sequentially,
            Random
        }
        
        public UnityEngine.AudioClip NextClip
        {
            get 
            {
                m_current = null;

                if (Clips.Count > 0)
                {
                    m_current = (Clips.Count == 1) ? Clips[0] : GetNextClipGenerator()();
                }

                // Reached with empty Clips or a null clip; m_current stays null if no
                // SoundManager2 is in the scene.
                if (m_current == null)
                {
                    var soundManager = (SoundManager2)UnityEngine.Object.FindObjectOfType(typeof(SoundManager2));

                    if (soundManager != null)
                    {
                        m_current = soundManager.DefaultSound;
                    }
                }

                return m_current;
            }
        }

        #region other
        [Serializable]
        public class EditorState
        {
            public bool IsOpened;
            public bool IsHidden;
        }
        #endregion
    }
}
