/*
 * Base component that holds a serialized list pairing sprite names with the scene objects
 * generated for them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeneratorInfo : MonoBehaviour {

    public List<GeneratedEntry> Entries = new List<GeneratedEntry>();

    [Serializable]
    public class GeneratedEntry {
        public string SpriteName;
        public GameObject ObjectRef;
    }
}
