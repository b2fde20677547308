using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Seting storage for indicator look
/// </summary>
public class RadialProgressIndicatorLook : MonoBehaviour
{	
    /// <summary>
    /// The progress look style type.
    /// </summary>
    public enum LookStyleType
    {
        /// <summary>
        /// The two textures colored.
        /// </summary>
        TwoTexturesColored,

        /// <summary>
        /// The textures sequence.
        /// </summary>
        TexturesSequence
    }

    /// <summary>
    /// Look settings.
    /// </summary>
    [Serializable]
    public class LookSettings
    {
        /// <summary>
        /// TwoTexturesColored builds two discs; any other style shows Textures as a sequence.
        /// </summary>
        public LookStyleType LookStyle;
        /// <summary>
        /// Diameter in local units, unless AutoSize takes it from a texture.
        /// </summary>
        public float Size = 25.0f;

        /// <summary>
        /// Color1 tints the background disc, Color2 the progress disc.
        /// </summary>
        public Color Color1 = Color.white;
        public Color Color2 = Color.white;
        public float AutoBorderWidth = 0.25f;
        public Color AutoBorderColor = Color.black;

        public bool AutoSize;
        public Material ElementsMaterial;
        /// <summary>
        /// In the two-disc style with AutoTextures off, index 0 is the background and index 1 the
        /// progress disc; the sequence style picks an entry by progress.
        /// </summary>
        public List<Texture2D> Textures;
        public bool AutoTextures = true;

        public SoundSource2 ProgressResetSound;
        public SoundSource2 ProgressStepSound;
    }

    public LookSettings Settings = new LookSettings();
}
