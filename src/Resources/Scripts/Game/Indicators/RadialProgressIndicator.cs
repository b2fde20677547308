using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Radial progress indicator.
/// 
/// The default look consists of two overlapping discs. The lower one is the background,
/// the upper one is cut by the current progress.
/// The textures sequence look switches between textures according to the current progress.
/// </summary>

public class RadialProgressIndicator : MonoBehaviour
{
    /// <summary>
    /// Indicator look settings. Can share between indicator instances, because
    /// this is object with payload.
    /// </summary>
    public RadialProgressIndicatorLook LookSettings;

    /// <summary>
    /// The controller.
    /// </summary>
    [NonSerialized]
    public IRadialProgressIndicator Controller;

    /// <summary>
    /// Interfcae describing radial progress indicator
    /// </summary>
    public interface IRadialProgressIndicator:IDisposable
    {
        GameObject GetGameObject();
        void SetSize(float size);
        /// <summary>
        /// Both shown implementations clamp Progress to 0..1; the helper relies on it reaching
        /// exactly 1.0 to detect completion.
        /// </summary>
        float Progress { get; set; }
        void Reset();
    }

    /// <summary>
    /// Progress UI helper
    /// </summary>
    public class IndicatorProgressHelper
    {
        /// <summary>
        /// The progress time.
        /// </summary>
        public float ProgressTime = 3.0f;
        
        /// <summary>
        /// The reset progress time.
        /// </summary>
        public float ResetProgressTime = 0.5f;
        
        /// <summary>
        /// The need reset.
        /// </summary>
        public bool NeedReset = true;

        /// <summary>
        /// The step sound.
        /// </summary>
        public SoundSource2 StepSound;

        /// <summary>
        /// The m_indicator.
        /// </summary>
        private IRadialProgressIndicator m_indicator;

        /// <summary>
        /// The m_is started.
        /// </summary>
        private bool m_isStarted;
        
        /// <summary>
        /// The m_is done.
        /// </summary>
        private bool m_isDone;

        /// <summary>
        /// Occurs when progress done
        /// </summary>
        public event Action ProgressDone;

        /// <summary>
        /// Sets the indicator.
        /// </summary>
        /// <param name="progressIndicator">Progress indicator.</param>
        public void SetIndicator(RadialProgressIndicator progressIndicator)
        {
            // Captures Controller as it is now. Controller is created in the indicator's Awake, so
            // calling this earlier leaves the helper without an indicator and Update does nothing.
            m_indicator = progressIndicator.Controller;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="RadialProgressIndicator+IndicatorProgressHelper"/> is started.
        /// </summary>
        /// <value><c>true</c> if is started; otherwise, <c>false</c>.</value>
        public bool IsStarted
        {
            get
            {
                return m_isStarted;
            }
        }

        /// <summary>
        /// Starts the progress.
        /// </summary>
        public void StartProgress()
        {
            // Does not clear the done flag; a finished run completes again only after
            // ResetProgress or after Progress falls under 1.
            m_isStarted = true;
            if (StepSound != null)
            {
                StepSound.Play();
            }
        }

        /// <summary>
        /// Resets the progress.
        /// </summary>
        public void ResetProgress()
        {
            // Clears the done flag so ProgressDone can fire again on the next full run.
            m_isDone = false;
            if (m_indicator != null)
            {
                m_indicator.Reset();
            }
        }
        
        /// <summary>
        /// Stops the progress.
        /// </summary>
        public void StopProgress()
        {
            m_isStarted = false;
            if (StepSound != null)
            {
                StepSound.Stop();
            }
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        public void Update()
        {
            if (m_indicator == null) 
            {
                return;
            }

            if (m_isStarted)
            {
                if (!m_isDone)
                {
                    // Fills the ring in ProgressTime seconds, e.g. with 3 s at 60 fps each frame
                    // adds about 0.0056.
                    m_indicator.Progress += Time.deltaTime * (1.0f / ProgressTime);
                    // The exact comparison works because the setter clamps any overshoot to 1.0.
                    // m_isDone makes ProgressDone fire once per run.
                    if (m_indicator.Progress == 1.0f)
                    {
                        if (StepSound != null)
                        {
                            StepSound.Stop();
                        }
                        m_isDone = true;
                        if (ProgressDone != null) 
                        {
                            ProgressDone();
                        }
                    }
                }
            }
            else if (NeedReset)
            {
                // Drains at 1/ResetProgressTime per second, e.g. a full ring empties in 0.5 s with
                // the default.
                if (m_indicator.Progress > 0.0f)
                {
                    m_indicator.Progress -= Time.deltaTime * (1.0f / ResetProgressTime);
                }
            }

            // Any progress under 1 clears the done flag, so a drained or reset ring can complete
            // and notify again.
            if (m_indicator.Progress < 1.0f)
            {
                m_isDone = false;
            }
        }
    }

    /// <summary>
    /// Indicator made of two discs, the upper one is cut by progress.
    /// </summary>
    private class DefaultIndicator : IRadialProgressIndicator
    {
        /// <summary>
        /// The indicator object.
        /// </summary>
        private GameObject m_obj;

        /// <summary>
        /// The mesh of the progress disc.
        /// </summary>
        private Mesh m_mesh;

        /// <summary>
        /// The full triangle list of the progress disc.
        /// </summary>
        private List<int> m_indices;

        /// <summary>
        /// The look settings.
        /// </summary>
        private RadialProgressIndicatorLook.LookSettings m_lookSettings;

        /// <summary>
        /// The progress, negative while not set yet.
        /// </summary>
        private float m_progress = -1.0f;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialProgressIndicator+DefaultIndicator"/> class.
        /// </summary>
        /// <param name="host">Indicator host object.</param>
        /// <param name="lookSettings">Look settings.</param>
        public DefaultIndicator(GameObject host, RadialProgressIndicatorLook.LookSettings lookSettings)
        {
            m_lookSettings = lookSettings;
            m_obj = new GameObject("Progress Indicator", typeof(AudioSource));
            if (host != null)
            {
                m_obj.transform.parent = host.transform;
            }
            m_obj.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);

            GeomUtils.MeshData meshData = GeomUtils.CreateDiscXYMeshData(1.0f, 30);
            Texture2D backTexture = null;
            Texture2D progressTexture = null;
            if (lookSettings.AutoTextures)
            {
                backTexture = Tools.TextureGenerator.CreateRadialTextureWithBorder(64, m_lookSettings.Color1, m_lookSettings.AutoBorderWidth, m_lookSettings.AutoBorderColor, true, false);
                progressTexture = Tools.TextureGenerator.CreateRadialTextureWithBorder(64, m_lookSettings.Color2, m_lookSettings.AutoBorderWidth, m_lookSettings.AutoBorderColor, true, false);
            }
            else
            {
                // An index past the list logs an error and yields null, leaving that disc
                // untextured.
                Func<int, Texture2D> getTexture = (index) =>
                {
                    Texture2D texture = null;
                    if (index > lookSettings.Textures.Count - 1)
                    {
                        Debug.LogError("Incorrect texture array size !");
                    }
                    else
                    {
                        texture = lookSettings.Textures[index];
                    }
                    return texture;
                };
                backTexture = getTexture(0);
                progressTexture = getTexture(1);
            }

            GameObject backDisk = CreateDiskObject(lookSettings.ElementsMaterial, backTexture, lookSettings.Color1, meshData);
            backDisk.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            GameObject progressDisk = CreateDiskObject(lookSettings.ElementsMaterial, progressTexture, lookSettings.Color2, meshData);
            // The progress disc sits 0.05 lower on z than the back disc, which places it as the
            // upper disc.
            progressDisk.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);

            // Only the progress disc's mesh is trimmed later; m_indices keeps the full triangle
            // list to cut from.
            m_mesh = progressDisk.GetComponent<MeshFilter>().mesh;
            m_indices = new List<int>(meshData.triIndices);

            // The disc has radius 1, so a scale of half the Size gives a diameter of Size, e.g. 25
            // gives 12.5. With AutoSize and explicit textures the texture width becomes the
            // diameter, e.g. 64 px gives 32. Missing or non-square textures keep the Size-based
            // value.
            float size = lookSettings.Size / 2.0f;
            if (!lookSettings.AutoTextures && lookSettings.AutoSize)
            {
                if (backTexture == null || progressTexture == null)
                {
                    Debug.LogWarning("Indicator texture not specified !");
                }
                else
                {
                    int width = backTexture.width;
                    int height = backTexture.height;
                    if (width != height)
                    {
                        Debug.LogWarning("Used non square texure !");
                    }
                    else
                    {
                        size = width / 2.0f;
                        if (progressTexture.width != width || progressTexture.height != height)
                        {
                            Debug.LogWarning("Indicator texture sizes is different !");
                        }
                    }
                }
            }
            SetSize(size);
            // m_progress is still -1 here, so this first set builds the empty geometry without
            // playing the reset sound.
            Progress = 0.0f;
        }

        /// <summary>
        /// Gets the indicator object.
        /// </summary>
        /// <returns>The game object.</returns>
        public GameObject GetGameObject()
        {
            return m_obj;
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="size">Size.</param>
        public void SetSize(float size)
        {
            if (m_obj != null)
            {
                m_obj.transform.localScale = new Vector3(size, size, 1.0f);
            }
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>The progress.</value>
        public float Progress
        {
            get
            {
                return m_progress;
            }
            set
            {
                // After Dispose, setting progress is silently ignored.
                if (m_obj == null)
                {
                    return;
                }
                float progress = Mathf.Clamp01(value);
                // An unchanged value skips the mesh rebuild.
                if (m_progress != progress)
                {
                    // The reset sound plays only when progress drops to zero after having been
                    // set, never for the initial assignment.
                    bool wasSet = m_progress >= 0.0f;
                    m_progress = progress;
                    SetProgressGeometry(m_progress);
                    if (m_progress == 0.0f && m_lookSettings.ProgressResetSound != null)
                    {
                        if (wasSet)
                        {
                            m_lookSettings.ProgressResetSound.Play();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            // Bypasses the setter, so no reset sound plays.
            m_progress = 0.0f;
            SetProgressGeometry(m_progress);
        }

        /// <summary>
        /// Destroys the indicator object.
        /// </summary>
        public void Dispose()
        {
            if (m_obj != null)
            {
                UnityEngine.Object.Destroy(m_obj);
                m_obj = null;
            }
        }

        /// <summary>
        /// Creates the disk object.
        /// </summary>
        /// <returns>The disk object.</returns>
        /// <param name="m">Material.</param>
        /// <param name="tex">Texture.</param>
        /// <param name="color">Color.</param>
        /// <param name="meshData">Mesh data.</param>
        private GameObject CreateDiskObject(Material m, Texture2D tex, Color color, GeomUtils.MeshData meshData)
        {
            GameObject disk = new GameObject("disk", typeof(MeshFilter), typeof(MeshRenderer));
            disk.transform.parent = m_obj.transform;
            MeshFilter filter = disk.GetComponent<MeshFilter>();
            filter.mesh = meshData.MakeMesh();
            MeshRenderer meshRenderer = disk.GetComponent<MeshRenderer>();
            // Without a material the renderer keeps its default, and neither colour nor texture is
            // applied.
            if (m != null)
            {
                meshRenderer.material = m;
                meshRenderer.material.color = m_lookSettings.AutoTextures ? Color.white : color; // generated textures hold their colour
                meshRenderer.material.mainTexture = tex;
            }
            return disk;
        }

        /// <summary>
        /// Leaves only the triangles covered by the progress.
        /// </summary>
        /// <param name="value">Progress value.</param>
        private void SetProgressGeometry(float value)
        {
            // Keeps the first ceil(count * value) triangles of the mesh data, e.g. 30 triangles at
            // 0.5 keep 15 (45 indices), and at 0.01 still keep one; at 0 none are drawn.
            int triangleCount = m_indices.Count / 3;
            m_mesh.triangles = m_indices.GetRange(0, Mathf.CeilToInt(triangleCount * value) * 3).ToArray();
        }
    }

    /// <summary>
    /// Indicator which shows a texture from the sequence according to progress.
    /// </summary>
    private class TexSeqIndicator : IRadialProgressIndicator
    {
        /// <summary>
        /// The indicator object.
        /// </summary>
        private GameObject m_obj;

        /// <summary>
        /// The look settings.
        /// </summary>
        private RadialProgressIndicatorLook.LookSettings m_lookSettings;

        /// <summary>
        /// The progress.
        /// </summary>
        private float m_progress = 1.0f;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialProgressIndicator+TexSeqIndicator"/> class.
        /// </summary>
        /// <param name="host">Indicator host object.</param>
        /// <param name="lookSettings">Look settings.</param>
        public TexSeqIndicator(GameObject host, RadialProgressIndicatorLook.LookSettings lookSettings)
        {
            m_lookSettings = lookSettings;
            m_obj = new GameObject("Progress Indicator (tex)", typeof(MeshRenderer), typeof(MeshFilter));
            if (host != null)
            {
                m_obj.transform.parent = host.transform;
            }
            MeshRenderer meshRenderer = m_obj.GetComponent<MeshRenderer>();
            meshRenderer.material = lookSettings.ElementsMaterial;
            m_obj.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(1.0f, 1.0f);
            // With AutoSize the size comes from each texture instead, applied by the Progress set
            // below.
            if (!lookSettings.AutoSize)
            {
                SetSize(lookSettings.Size);
            }
            // Shows the first texture of the sequence.
            Progress = 0.0f;
        }

        /// <summary>
        /// Gets the indicator object.
        /// </summary>
        /// <returns>The game object.</returns>
        public GameObject GetGameObject()
        {
            return m_obj;
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="size">Size.</param>
        public void SetSize(float size)
        {
            SetSize(size, size);
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>The progress.</value>
        public float Progress
        {
            get
            {
                return m_progress;
            }
            set
            {
                // Unlike DefaultIndicator, setting progress after Dispose throws.
                if (m_obj == null)
                {
                    throw new InvalidOperationException("Attempt to set progress on uninitialized progress object !");
                }
                m_progress = Mathf.Clamp01(value);
                if (m_lookSettings.Textures != null && m_lookSettings.Textures.Count > 0)
                {
                    // Maps progress onto the list, rounding up: with 5 textures 0 gives index 0,
                    // 0.1 gives ceil(0.4) = 1 and 1 gives 4. Only exactly zero shows the first
                    // texture.
                    int index = Mathf.CeilToInt((m_lookSettings.Textures.Count - 1) * m_progress);
                    Texture2D texture = m_lookSettings.Textures[index];
                    // A null entry keeps the previous texture on screen.
                    if (texture == null)
                    {
                        Debug.LogWarning(Logs.Fmt("Progress texture at index [{0}] is null", index));
                    }
                    else
                    {
                        m_obj.renderer.material.mainTexture = texture;
                        if (m_lookSettings.AutoSize)
                        {
                            // Scales to the texture's pixel size, overriding any earlier SetSize.
                            SetSize(texture.width, texture.height);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void Reset()
        {
            // Goes through the setter, so the first texture is shown again.
            Progress = 0.0f;
        }

        /// <summary>
        /// Destroys the indicator object.
        /// </summary>
        public void Dispose()
        {
            if (m_obj != null)
            {
                UnityEngine.Object.Destroy(m_obj);
                m_obj = null;
            }
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="w">Width.</param>
        /// <param name="h">Height.</param>
        private void SetSize(float w, float h)
        {
            m_obj.transform.localScale = new Vector3(w, h, 1.0f);
        }
    }

    /// <summary>
    /// Factory method to create progress indicator with specified look
    /// </summary>
    /// <returns>The instance.</returns>
    /// <param name="host">Indicator host object.</param>
    /// <param name="lookSettings">Look settings.</param>
    public static IRadialProgressIndicator CreateInstance(GameObject host, RadialProgressIndicatorLook.LookSettings lookSettings)
    {
        IRadialProgressIndicator controller = null;
        // Any style other than TwoTexturesColored gets the texture sequence.
        if (lookSettings.LookStyle == RadialProgressIndicatorLook.LookStyleType.TwoTexturesColored)
        {
            controller = new DefaultIndicator(host, lookSettings);
        }
        else
        {
            controller = new TexSeqIndicator(host, lookSettings);
        }
        return controller;
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // LookSettings must be assigned before Awake; Controller stays null until this runs.
        Controller = CreateInstance(gameObject, LookSettings.Settings);
    }

    /// <summary>
    /// Draws the gizmos.
    /// </summary>
    /// <param name="host">Host.</param>
    /// <param name="lookSettings">Look settings.</param>
    public static void DrawGizmos(GameObject host, RadialProgressIndicatorLook.LookSettings lookSettings)
    {
        Gizmos.color = lookSettings.Color1;
        float size = lookSettings.Size;
        // Mirrors the runtime sizing: where the first texture's width drives the size, it is
        // treated as the diameter.
        if (lookSettings.Textures.Count > 0 && lookSettings.Textures[0] != null)
        {
            if (lookSettings.LookStyle == RadialProgressIndicatorLook.LookStyleType.TexturesSequence || 
                (!lookSettings.AutoTextures && lookSettings.AutoSize)) 
            {
                size = lookSettings.Textures[0].width;
            }
        }
        // The sphere takes the radius, half the diameter.
        Gizmos.DrawWireSphere(host.transform.position, size / 2.0f);
    }

    /// <summary>
    /// Called when [draw gizmos selected].
    /// </summary>
    void OnDrawGizmosSelected()
    { 
        if (LookSettings != null)
        { 
            DrawGizmos(gameObject, LookSettings.Settings);
        }
    }
}
