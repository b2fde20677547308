// Stand-in for UnityEngine (Unity 4 API): coroutines and the yield instructions they wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Engine objects a coroutine can yield that finish by themselves (e.g. WWW implements this).
    internal interface IEngineWait
    {
        bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal bool m_done;
        internal object m_wait;
        internal float m_resumeTime;
        internal int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        // May the coroutine go on at this point of the frame? (phase: 0 after Update, 1 after FixedUpdate, 2 at the end of the frame)
        internal bool Ready(int phase)
        {
            if (m_done) return false;
            if (m_wait is WaitForFixedUpdate) return phase == 1;
            if (m_wait is WaitForEndOfFrame) return phase == 2;
            if (phase != 0 || m_frame == Time.frameCount) return false;
            if (m_wait is WaitForSeconds) return Time.time >= m_resumeTime;
            if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
            if (m_wait is IEngineWait) return !((IEngineWait)m_wait).keepWaiting;
            return true;
        }

        // Runs the routine up to its next yield.
        internal void Step()
        {
            m_frame = Time.frameCount;
            try
            {
                if (!m_routine.MoveNext())
                {
                    m_done = true;
                    EngineHost.Finished(this);
                    return;
                }
            }
            catch (Exception e)
            {
                m_done = true;
                Debug.LogException(e);
                return;
            }
            m_wait = m_routine.Current;
            if (m_wait is WaitForSeconds) m_resumeTime = Time.time + ((WaitForSeconds)m_wait).m_seconds;
            else if (m_wait is IEnumerator) m_wait = m_owner.StartCoroutine((IEnumerator)m_wait);
        }
    }
}
