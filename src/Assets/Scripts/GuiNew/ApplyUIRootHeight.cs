/*
 * On Awake, finds the entry whose ScreenHeight exactly equals Screen.height and copies its
 * UIManualHeight to the scene's UIRoot; with no match or no UIRoot nothing changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ApplyUIRootHeight : MonoBehaviour
{
    [Serializable]
    public class HeightEntry
    {
        public int ScreenHeight;
        public int UIManualHeight;
    }

    public List<HeightEntry> HeightSettigns;

    void Awake()
    {
        var heightEntry = HeightSettigns.Find(he => he.ScreenHeight == Screen.height);
        if (heightEntry != null)
        {
            var uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
            if (uiRoot != null)
            {
                uiRoot.manualHeight = heightEntry.UIManualHeight;
            }
        }
    }
}
