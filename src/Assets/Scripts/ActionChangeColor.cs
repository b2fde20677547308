/*
 * Fades the colors of everything rendered under a target toward TargetColor over TargetTime
 * seconds, then raises OnDone. DoActionImpl builds a ColorOp for each exSprite, each SmoothMoves
 * sprite and each plain renderer that has neither. Begin snapshots each op's starting color, and
 * SetColor(color, a) then lerps from that snapshot, so every op is begun before any fade step
 * runs. A timed fade runs as a coroutine guarded by m_inProgress, while a zero or negative time
 * applies the color at once.
 */
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

[ComponentDescription(Name="Change Color")]
public class ActionChangeColor : ActionBase {
    /// <summary>
    /// The default is fully transparent black, and alpha is lerped as well, so an unconfigured
    /// action fades everything to invisible.
    /// </summary>
    public Color TargetColor = new Color(0f, 0f, 0f, 0f);
    public float TargetTime = 0.5f;
    public string ColorName = string.Empty;
    public EventPoint OnDone = new EventPoint();

    /// <summary>
    /// Set only for timed fades and cleared when the coroutine ends; while it is set, new requests
    /// are dropped rather than queued.
    /// </summary>
    private bool m_inProgress;

    private void Awake() {
        // An empty ColorName falls back to the common shader property "_Color".
        if (string.IsNullOrEmpty(ColorName)) {
            ColorName = "_Color";
        }
    }

    protected override void DoActionImpl(GameObject target) {
        if (m_inProgress) {
            return;
        }
        var colorOps = new List<ColorOp>();
        foreach (var r in target.GetComponentsInChildren<Renderer>()) {
            // Renderers owned by a sprite component are skipped here because the sprite ops below
            // drive them through the sprite's own color API instead of the material.
            if (r.GetComponent<exSprite>() == null && r.GetComponent<SmoothMoves.Sprite>() == null) {
                colorOps.Add(new ColorOp_Renderer(r, ColorName));
            }
        }
        foreach (var exSprite in target.GetComponentsInChildren<exSprite>()) {
            colorOps.Add(new ColorOp_Sprite(exSprite));
        }
        foreach (var smSprite in target.GetComponentsInChildren<SmoothMoves.Sprite>()) {
            colorOps.Add(new ColorOp_SmoothMovesSprite(smSprite));
        }
        // All starting colors are captured before anything changes, since later steps lerp from
        // these snapshots.
        colorOps.ForEach(cOp => cOp.Begin());
        if (TargetTime > 0f) {
            m_inProgress = true;
            StartCoroutine(ChangeColorRoutine(target, colorOps, TargetColor, TargetTime));
        } else {
            // With a = 1, Color.Lerp returns TargetColor exactly, so the instant path ends on the
            // same color as a finished fade.
            colorOps.ForEach(cOp => cOp.SetColor(TargetColor, 1f));
            OnDone.Raise(target);
        }
    }

    private IEnumerator ChangeColorRoutine(GameObject sender, List<ColorOp> colorOps, Color targetColor, float targetTime) {
        var timeAccum = 0f;

        do {
            // The coroutine yields first, so the first color change appears one frame after the
            // action fires.
            yield return null;
            timeAccum += Time.deltaTime;
            // Clamping makes the last step use a = 1 exactly. For example, with a time of 0.5 and
            // frame deltas of 0.2, the accumulated time goes 0.2, 0.4, then 0.6 clamped to 0.5,
            // which gives a = 0.4, 0.8 and 1.0, and the loop then exits.
            if (timeAccum > targetTime) {
                timeAccum = targetTime;
            }
            var a = timeAccum/targetTime;
            colorOps.ForEach(cOp => cOp.SetColor(targetColor, a));
        } while (timeAccum < targetTime);
        OnDone.Raise(sender);
        m_inProgress = false;
    }

    /// <summary>
    /// Adapts one kind of colored component to a common get/set color interface and stores the
    /// color that every fade step starts from.
    /// </summary>
    private abstract class ColorOp {
        private Color m_baseColor;

        public void SetColor(Color color, float a) {
            SetColor(Color.Lerp(m_baseColor, color, a));
        }

        protected abstract Color GetColor();

        protected abstract void SetColor(Color color);

        public void Begin() {
            m_baseColor = GetColor();
        }
    }

    private class ColorOp_Renderer : ColorOp {
        private Renderer m_renderer;
        private string m_colorName;

        public ColorOp_Renderer(Renderer r, string colorName) {
            m_renderer = r;
            m_colorName = colorName;
            // Reading material gives this renderer its own material instance, so the fade does not
            // change other objects that share the material. When the requested property is
            // missing, Utils.GetColorName supplies a substitute name.
            if (!m_renderer.material.HasProperty(m_colorName)) {
                m_colorName = Utils.GetColorName(m_renderer.material);
                if (string.IsNullOrEmpty(m_colorName)) {
                    Debug.LogWarning(Logs.Fmt("Unknown color name on '{0}'", m_renderer.material));
                }
            }
        }

        protected override void SetColor(Color color) {
            if (m_renderer != null && m_renderer.material != null && m_renderer.material.HasProperty(m_colorName)) {
                m_renderer.material.SetColor(m_colorName, color);
            }
        }

        protected override Color GetColor() {
            if (m_renderer != null && m_renderer.material != null && m_renderer.material.HasProperty(m_colorName)) {
                return m_renderer.material.GetColor(m_colorName);
            }
            // When the property is missing or the renderer is gone, black is used as the base
            // color, so the fade then starts from black.
            return Color.black;
        }
    }

    private class ColorOp_Sprite : ColorOp {
        private exSprite m_sprite;

        public ColorOp_Sprite(exSprite sprite) {
            m_sprite = sprite;
        }

        protected override void SetColor(Color color) {
            if (m_sprite != null) {
                m_sprite.color = color;
            }
        }

        protected override Color GetColor() {
            return m_sprite != null ? m_sprite.color : Color.black;
        }
    }

    private class ColorOp_SmoothMovesSprite : ColorOp {
        private SmoothMoves.Sprite m_sprite;

        public ColorOp_SmoothMovesSprite(SmoothMoves.Sprite sprite) {
            m_sprite = sprite;
        }

        protected override void SetColor(Color color) {
            if (m_sprite != null) {
                m_sprite.SetColor(color);
            }
        }

        protected override Color GetColor() {
            return m_sprite != null ? m_sprite.color : Color.black;
        }
    }
}
