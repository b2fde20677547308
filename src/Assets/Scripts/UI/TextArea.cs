/*
 * Holds a string and pushes it into the first exSpriteFont among its children, again on OnEnable.
 * Visibility changes fade that font's colour alphas in or out over half a second through a wrapped
 * coroutine.
 */
using System;
using UnityEngine;

public class TextArea : MonoBehaviour
{
    Utils.ICoroutineInfo m_coroutine;
    public Margin TextAreaMargin = new Margin();
    [Serializable]
    public class Margin
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
    }

    /// <summary>
    /// The stored text survives even when no exSpriteFont child exists yet; RefreshText pushes it
    /// into the font later.
    /// </summary>
    string m_text = string.Empty;
    bool m_isVisible = true;
    public void SetText(string text)
    {
        m_text = text;
        RefreshText();
    }

    public string GetText()
    {
        return m_text;
    }

    public void RefreshText()
    {
        var textField = GetComponentInChildren<exSpriteFont>();
        if (textField != null)
        {
            textField.text = m_text;
        }
    }

    public bool IsVisible
    {
        get { return m_isVisible; }
        set
        {
            // Setting the current value does nothing, so a fade already running is not restarted.
            if (m_isVisible == value)
                return;

            m_isVisible = value;

            // Stops a fade still in progress so two fades cannot fight over the alpha.
            if (m_coroutine != null && !m_coroutine.IsDone)
            {
                m_coroutine.Break();
                m_coroutine = null;
            }

            var text = GetComponentInChildren<exSpriteFont>();
            if (text == null)
                return;

            Action<float> changeAlpha = (alpha) =>
            {
                text.botColor = Utils.SetAlpha(text.botColor, alpha);
                text.topColor = Utils.SetAlpha(text.topColor, alpha);
                text.outlineColor = Utils.SetAlpha(text.outlineColor, alpha);
            };

            float targetAlpha = !m_isVisible ? 0f : 1f;
            // The fade starts from the bottom colour's current alpha, so a fade reversed halfway
            // continues from where it stopped. The same value is then written into the top and
            // outline colours.
            Utils.StartWrappedCoroutine(this, MotionHelper.ChangeLinear(text.botColor.a, targetAlpha, 0.5f, null, changeAlpha), out m_coroutine);
        }
    }

    void OnEnable()
    {
        RefreshText();
    }
}
