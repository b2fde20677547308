/*
 * Base for framework components that keeps per-component editor foldout state hidden from the
 * inspector and requires a FrameworkObject on the same GameObject.
 */
using System;
using UnityEngine;

[RequireComponent( typeof(FrameworkObject) )]
public partial class ComponentBase : MonoBehaviour
{
    [Serializable]
    public class EditorState
    {
        public bool FoldoutIsOpened = false;
        
        public bool SelfPropertiesFoldoutIsOpened = false;
    }

    [HideInInspector]
    public EditorState EdState = new EditorState();
}
