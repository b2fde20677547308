/*
 * Keeps a processed/total counter driven through global GEvents action events. Callers raise
 * InitializeProgress, ProgressAdd, ProgressRemove, ProgressTotalAdd or ProgressReset; the handlers
 * update m_processed and m_total and forward the new values as ServiceText.SetDefaultProgress. A
 * total of -1 means not initialized: in that state Add and Remove are ignored and TotalAdd throws.
 * ProgressDone fires when an add brings processed exactly up to total. GetProgressInfo returns a
 * snapshot of both values.
 */
using System;
using static GEvents;
using UnityEngine;

[RequireComponent(typeof (AutoSubscriber))]
public class ProgressTextHelper : MonoBehaviour
{
    /// <summary>
    /// Snapshot returned by GetProgressInfo. A new instance is built per request, so later counter
    /// changes don't alter an earlier result.
    /// </summary>
    public class ProgressInfo
    {
        public int Total;
        public int Processed;
    }

    // public events
    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class InitializeProgress : ActionEvent<InitializeProgress>
    {
        public int Total = 0;

        public static void Call(int total)
        {
            var ev = new InitializeProgress();
            ev.Total = total;
            ActionEvent<InitializeProgress>.Call(ev);
        }
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class ProgressAdd : ActionEvent<ProgressAdd>
    {
        public int Count = 1;

        public static void Call(int count)
        {
            var ev = new ProgressAdd();
            ev.Count = count;
            ActionEvent<ProgressAdd>.Call(ev);
        }
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class ProgressRemove : ActionEvent<ProgressRemove>
    {
        public int Count = 1;

        public static void Call(int count)
        {
            var ev = new ProgressRemove();
            ev.Count = count;
            ActionEvent<ProgressRemove>.Call(ev);
        }
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class ProgressTotalAdd : ActionEvent<ProgressTotalAdd>
    {
        public int Count = 1;

        public static void Call(int count)
        {
            var ev = new ProgressTotalAdd();
            ev.Count = count;
            ActionEvent<ProgressTotalAdd>.Call(ev);
        }
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class ProgressReset : ActionEvent<ProgressReset>
    {
        public int Total = -1;
        public int Processed = 0;

        /// <summary>
        /// Both fields keep their keep-current defaults, so this form only re-sends the current
        /// counters.
        /// </summary>
        public ProgressReset()
        {
        }

        public ProgressReset(int total, int processed)
        {
            Total = total;
            Processed = processed;
        }

        /// <summary>
        /// Sets only the total; the processed value of -1 tells the handler to keep the current
        /// count.
        /// </summary>
        public ProgressReset(int total)
            : this(total, -1)
        {
        }
    }

    [EventDescription(HandlerRequirement = HandlerRequirementType.NotRequired)]
    public class ProgressDone : ActionEvent<ProgressDone>
    {
    }

    /// <summary>
    /// Answered by HandleGetProgressInfo with the current counters; a Total of -1 means progress
    /// was never initialized.
    /// </summary>
    [EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
    public class GetProgressInfo : FuncEvent<GetProgressInfo, ProgressInfo>
    {
    }

    // non public events nandlers

    int m_processed = 0;
    /// <summary>
    /// -1 marks an uninitialized total; the Add, Remove and TotalAdd handlers check for a negative
    /// value.
    /// </summary>
    int m_total = -1;


    [EventHandler]
    void HandleInitializeProgress(InitializeProgress ev)
    {
        // Only the total is set and forwarded; m_processed keeps whatever it already held.
        m_total = ev.Total;
        ServiceText.SetDefaultProgress ev2 = new ServiceText.SetDefaultProgress();
        ev2.Total = m_total;
        ActionEvent<ServiceText.SetDefaultProgress>.Call(ev2);
    }

    [EventHandler]
    void HandleProgressAdd(ProgressAdd ev)
    {
        if (m_total < 0)
        {
            return;
        }

        m_processed += ev.Count;

        // Processed is capped at total. If it was already at or above total before this add,
        // nothing is sent and ProgressDone is not raised again. For example, with total 10,
        // processed 9 plus 3 caps at 10, reports and fires done, while a further add of 1 is
        // silent.
        if (m_processed > m_total)
        {
            bool wasDone = m_processed - ev.Count >= m_total;
            m_processed = m_total;
            if (wasDone)
            {
                return;
            }
        }

        ServiceText.SetDefaultProgress ev2 = new ServiceText.SetDefaultProgress();
        ev2.Processed = m_processed;
        ev2.Total = m_total;
        ActionEvent<ServiceText.SetDefaultProgress>.Call(ev2);

        // Done is raised only on this exact equality, so an add that lands below total never
        // triggers it.
        if (m_processed == m_total)
        {
            ActionEvent<ProgressDone>.Call();
        }
    }

    [EventHandler]
    void HandleProgressRemove(ProgressRemove ev)
    {
        if (m_total < 0)
        {
            return;
        }

        m_processed -= ev.Count;

        // Processed never goes below zero: removing 5 from 3 reports 0.
        if (m_processed < 0)
        {
            m_processed = 0;
        }

        ServiceText.SetDefaultProgress ev2 = new ServiceText.SetDefaultProgress();
        ev2.Processed = m_processed;
        ev2.Total = m_total;
        ActionEvent<ServiceText.SetDefaultProgress>.Call(ev2);
    }

    [EventHandler]
    void HandleProgressReset(ProgressReset ev)
    {
        // Negative fields leave the matching counter unchanged. Unlike Add, no capping is done
        // here and ProgressDone is never raised.
        if (ev.Total >= 0)
        {
            m_total = ev.Total;
        }

        if (ev.Processed >= 0)
        {
            m_processed = ev.Processed;
        }

        ServiceText.SetDefaultProgress ev2 = new ServiceText.SetDefaultProgress();
        ev2.Processed = m_processed;
        ev2.Total = m_total;
        ActionEvent<ServiceText.SetDefaultProgress>.Call(ev2);
    }

    [EventHandler]
    ProgressInfo HandleGetProgressInfo(GetProgressInfo ev)
    {
        ProgressInfo info = new ProgressInfo();
        info.Processed = m_processed;
        info.Total = m_total;

        return info;
    }

    [EventHandler]
    void HandleProgressTotalAdd(ProgressTotalAdd ev)
    {
        // Growing the total requires an initialized total; a negative one throws
        // BrokenLogicException instead of being ignored as in Add and Remove.
        if (m_total < 0)
        {
            throw new BrokenLogicException("Call ProgressTotalAdd, but total currenly isn't initialized");
        }

        // Count is added as given, so a negative count shrinks the total without capping processed
        // to it.
        m_total += ev.Count;

        ServiceText.SetDefaultProgress ev2 = new ServiceText.SetDefaultProgress();
        ev2.Processed = m_processed;
        ev2.Total = m_total;
        ActionEvent<ServiceText.SetDefaultProgress>.Call(ev2);
    }
}
