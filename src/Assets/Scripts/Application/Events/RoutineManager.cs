using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A utility class that runs a global few global routines
/// </summary>
public class RoutineManager
{
    /// <summary>
    /// An internal class that represents header for routine hierarchy
    /// </summary>
    private class RoutineEntry
    {
        public object Marker;
        public IEnumerator Active;
        /// <summary>
        /// Chain of suspended outer routines; when Active finishes, the entry resumes its parent.
        /// </summary>
        public RoutineEntry ParentRoutine;
    }

    /// <summary>
    /// All handler routines, which are currently executing
    /// </summary>
    private List<RoutineEntry> m_activeRoutines = new List<RoutineEntry>();


    /// <summary>
    /// Prepare an event for routine manager
    /// </summary>
    public void RunRoutine(IEnumerator routine)
    {
        RunRoutine(routine, null);
    }

    /// <summary>
    /// Prepare an event for routine manage that has a marker as unid
    /// </summary>
    public void RunRoutine(IEnumerator routine, object marker)
    {
        // Must not be called from a routine during Update, because the list is being enumerated
        // then.
        m_activeRoutines.Add(new RoutineEntry()
        {
            Active = routine,
            Marker = marker
        });
    }

    /// <summary>
    /// Stop routine by unique id
    /// </summary>
    public void StopRoutines(object marker)
    {
        // Markers are compared by reference, and a null marker stops every routine started without
        // one.
        m_activeRoutines.RemoveAll(entry => entry.Marker == marker);
    }

    /// <summary>
    /// Update all co-routines
    /// </summary>
    /// <returns>is any of routines are still active</returns>
    public bool Update()
    {
        List<RoutineEntry> toRemove = null;

        foreach (RoutineEntry entry in m_activeRoutines)
        {
            // Each Update advances every routine by one step.
            bool result = entry.Active.MoveNext();
            if (!result)
            {
                // If routine was ended, return it to parent or remove parent from stack
                // If there are any parent
                if (entry.ParentRoutine != null)
                {
                    // The parent is not advanced until the next Update, so returning from a
                    // sub-routine costs one extra step.
                    entry.Active = entry.ParentRoutine.Active;
                    entry.ParentRoutine = entry.ParentRoutine.ParentRoutine;
                }
                // Most parent - remove from active routines stack, which means
                // that routine execution is ended
                else
                {
                    // Finished entries are removed after the loop because the list cannot change
                    // while being enumerated.
                    if(toRemove == null)
                        toRemove = new List<RoutineEntry>();
                    toRemove.Add(entry);
                }
            }
            else
            {
                // Only IEnumerator values nest; any other yielded value, including null, just
                // waits for the next Update.
                object current = entry.Active.Current;
                // if current sub-routine is enum, replace current routine
                // iterator by it, and set current sub-routine as parent routine
                if (current is IEnumerator)
                {
                    // create parent from last parent
                    RoutineEntry parent = new RoutineEntry()
                    {
                        Active = entry.Active,
                        ParentRoutine = entry.ParentRoutine,
                        Marker = entry.Marker
                    };
                    // Replace current by new sub-routine, and assign new parent
                    entry.Active = current as IEnumerator;
                    // Example: A yields B. The entry now runs B with parent A, and when B ends, A
                    // resumes from its next step.
                    entry.ParentRoutine = parent;
                }
            }
        }
        if(toRemove != null)
            m_activeRoutines.RemoveAll(entry => toRemove.Contains(entry));
        return m_activeRoutines.Count > 0;
    }
}
