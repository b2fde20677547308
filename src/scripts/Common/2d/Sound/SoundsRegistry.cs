/*
 * Holds a list of sound entries. When it is enabled or disabled, also in edit mode, it asks the
 * scene's SoundManager2, if there is one, to rebuild its registry cache so that lookups include or
 * drop these entries.
 */
#region Usings

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

[ExecuteInEditMode]
[RequireComponent(typeof(AutoSubscriber))]
public class SoundsRegistry : MonoBehaviour
{
    public List<Sounds.SoundEntry> SoundEntries = new List<Sounds.SoundEntry>();
    public bool IsDefault;

    #region Methods

    void AccessSoundManager(Action<SoundManager2> fn)
    {
        SoundManager2 m = FindObjectOfType(typeof(SoundManager2)) as SoundManager2;
        if (m)
            fn(m);
    }

    void OnEnable()
    {
        AccessSoundManager(m => m.RefreshRegistries());
    }

    void OnDisable()
    {
        AccessSoundManager(m => m.RefreshRegistries());
    }
    #endregion
}
