using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event point is a object that contains delegates (or methods) which
/// could be assigned to renderable object on any events (clicked, hovered, etc.)
/// </summary>
[Serializable]
public class EventPoint
{
    /// <summary>
    /// Editor field for foldout state
    /// </summary>
    [Serializable]
    public class EditorState
    {
        public bool FoldoutIsOpened;
        public bool IsDragOver;
    }

    /// <summary>
    /// Editor state field
    /// </summary>
    [HideInInspector]
    public EditorState EdState = new EditorState();

    /// <summary>
    /// Action that should be executed when event will be raised
    /// </summary>
    public List<ActionBase> AttachedActions = new List<ActionBase>();

    /// <summary>
    /// Are this event point was invoked
    /// </summary>
    public bool IsRaised
    {
        get { return m_isRaised; }
    }

    /// <summary>
    /// Raise event point, so delegates, which are attached to current event
    /// point, will be executed
    /// </summary>
    public void Raise(GameObject go)
    {
        // Set before any action runs, so IsRaised is already true even if an action throws.
        m_isRaised = true;
        // Actions marked Once are removed after this raise even when DontUse skipped them; the
        // others stay for later raises.
        AttachedActions.RemoveAll(a =>
        {
            if (!a.DontUse)
                a.DoAction(go);

            return a.Once;
        });
    }

    private bool m_isRaised;
}
