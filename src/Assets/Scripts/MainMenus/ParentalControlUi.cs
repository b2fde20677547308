/*
 * A singleton parental gate that asks a random question parsed from a text asset and checks a
 * typed numeric answer. ShowWindow stores the callback, picks a question, positions the content
 * and starts a coroutine that activates WindowRoot. That coroutine fades every sprite, text and
 * other renderer in over AppearTime, then raises ParentalControlUiShowed(true). While the window
 * is active, OnGUI copies text from the touch keyboard, rejects non-integer input, trims it to
 * MaxCharacters and shows it with a blinking caret. Cancel and a correct TryAnswer hide the window
 * and go through Notify, which raises ParentalControlUiShowed(false), clears the input and invokes
 * the callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SingletonResourcePrefab("Parental Control")]
public class ParentalControlUi : Singleton<ParentalControlUi>
{
    /// <summary>
    /// Chooses how AdjustContentPosition applies Offset.Value: measured down from the top of the
    /// main camera's view, or as a plain y offset from the centre.
    /// </summary>
    public enum OffsetPivot
    {
        Top,
        Center
    }

    [Serializable]
    public class OffsetSettings
    {
        public OffsetPivot Pivot = OffsetPivot.Center;
        public float Value = 10f;
    }

    class QuestionEntry
    {
        public string Question;
        public string Answer;
    }

    /// <summary>
    /// Longest answer accepted from the keyboard; longer text is cut to this many characters.
    /// </summary>
    public int MaxCharacters = 5;
    public GameObject WindowRoot;
    public exSpriteFont TextQuestion;
    public exSpriteFont TextAnswer;
    public GameObject FailText;
    public TextAsset QuestionsText;
    public exSprite SpriteBack;
    public float AppearTime = 0.5f;
    public GameObject WindowContent;
    public OffsetSettings Offset = new OffsetSettings();

    Action<bool> m_callback;
    string m_answer = string.Empty;
    QuestionEntry m_currentQuestion;
    Func<QuestionEntry> m_questionGenerator;
    /// <summary>
    /// Toggled between a bar and an empty string every half second by CaretBlink_Routine, and
    /// appended after the answer.
    /// </summary>
    string m_caret = "|";
    TouchScreenKeyboard m_keyboard;

    protected override void OnAwake()
    {
        TextAnswer.text = m_caret;
        FailText.SetActive(false);

        // Same line format as the question asset for the other dialog: one '=' per line, with
        // blank or malformed lines skipped.
        string[] questionTexts = QuestionsText.text.Split('\n');
        List<QuestionEntry> questions = new List<QuestionEntry>();

        foreach (string question in questionTexts)
        {
            string q = question.Trim();
            if (string.IsNullOrEmpty(q))
            {
                continue;
            }

            string[] parts = q.Split('=');
            if (parts.Length == 2)
            {
                QuestionEntry entry = new QuestionEntry {Question = parts[0].Trim(), Answer = parts[1].Trim()};
                questions.Add(entry);
            }
            else
            {
                Debug.LogWarning(Logs.Fmt("Incorrect question entry [{0}]", question));
            }
        }

        m_questionGenerator = Randomizer.CreateRandomGenerator(questions);

        // The window stays hidden until the coroutine started by ShowWindow activates it.
        WindowRoot.SetActive(false);
    }

    /// <summary>
    /// The caret blink runs while this object is enabled; on disable it stops, along with any
    /// appear fade in progress.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(CaretBlink_Routine());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void RefreshAnswerText()
    {
        TextAnswer.text = Logs.Fmt("{0}{1}", m_answer, m_caret);
    }

    IEnumerator CaretBlink_Routine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            m_caret = string.IsNullOrEmpty(m_caret) ? "|" : string.Empty;
            RefreshAnswerText();
        }
    }

    void OnGUI()
    {
        // Keyboard input is only read while the window is shown.
        if (!WindowRoot.activeSelf)
        {
            return;
        }


        string prevAnswer = m_answer;

        if (!ReferenceEquals(m_keyboard, null))
        {
            // a holds the last accepted answer, so invalid keyboard text can be rolled back both
            // in m_answer and in the keyboard itself.
            string a = m_answer;

            m_answer = m_keyboard.text;
            if (!string.IsNullOrEmpty(m_answer))
            {
                int test;
                // Text that is not an integer, such as a typed letter, restores the previous
                // answer; TryParse still accepts a leading sign.
                if (!int.TryParse(m_answer, out test))
                {
                    m_keyboard.text = a;
                    m_answer = a;
                }

                // With MaxCharacters 5, typing 123456 keeps 12345 and writes it back to the
                // keyboard.
                if (m_answer.Length > MaxCharacters)
                {
                    m_answer = m_answer.Substring(0, MaxCharacters);
                    m_keyboard.text = m_answer;
                }
            }
        }
        

        // Redraws only when the answer changed this frame; the caret routine redraws on its own
        // ticks.
        if (prevAnswer != m_answer)
        {
            RefreshAnswerText();
        }
    }


    void Notify(bool res)
    {
        GEvents.ActionEvent<ParentalControlUiShowed>.Call(new ParentalControlUiShowed(false));

        // Dropping the keyboard reference stops OnGUI from reading the old keyboard's text on the
        // next show.
        m_answer = string.Empty;
        m_keyboard = null;

        if (!ReferenceEquals(m_callback, null))
        {
            var callback = m_callback;
            m_callback = null; // запрещаем повторные вызовы
            callback(res);
        }
    }


    void Cancel()
    {
        WindowRoot.SetActive(false);
        Notify(false);
    }


    void TryAnswer()
    {
        // Exact string comparison with the trimmed answer from the asset, so 05 does not match 5.
        // A wrong answer only shows FailText and keeps the window open.
        if (m_answer != m_currentQuestion.Answer)
        {
            FailText.SetActive(true);
            return;
        }

        WindowRoot.SetActive(false);
        Notify(true);
    }


    IEnumerator AppearWindow_Routine()
    {
        // Activation waits for the end of the frame. t counts down from AppearTime, so k rises
        // from 0 to 1; with AppearTime 0.5 and a 0.1 s frame, k is 0.2 after the first step.
        // Sprites and texts fade to full alpha, while other renderers reach only 0.5.
        yield return new WaitForEndOfFrame();
        WindowRoot.SetActive(true);

        float alphaRender = 0.5f;
        float alphaSprite = 1f;

        float t = AppearTime;
        List<exSprite> sprites = new List<exSprite>(gameObject.GetComponentsInChildren<exSprite>());
        List<exSpriteFont> texts = new List<exSpriteFont>(gameObject.GetComponentsInChildren<exSpriteFont>());
        List<MeshRenderer> renderers = new List<MeshRenderer>(gameObject.GetComponentsInChildren<MeshRenderer>());
        // Renderers on exSprite or exSpriteFont objects are excluded because those are faded
        // through their own colour properties.
        renderers.RemoveAll(r => r.gameObject.GetComponent<exSprite>() != null || r.gameObject.GetComponent<exSpriteFont>() != null);

        Func<Color, float, Color> setAlpha = (c, b) => new Color(c.r, c.g, c.b, b);

        // t is clamped to 0 before the final pass, so that pass applies k = 1 exactly and the loop
        // then ends.
        do
        {
            t -= Time.deltaTime;

            if (t < 0)
            {
                t = 0;
            }

            var k = 1 - (t/AppearTime);

            sprites.ForEach(s => { s.color = setAlpha(s.color, k*alphaSprite); });
            texts.ForEach(txt =>
            {
                txt.topColor = setAlpha(txt.topColor, k*alphaSprite);
                txt.botColor = setAlpha(txt.botColor, k*alphaSprite);
                txt.outlineColor = setAlpha(txt.outlineColor, k*alphaSprite);
            });
            renderers.ForEach(r => r.material.SetColor("_Color", setAlpha(r.material.color, k*alphaRender)));

            yield return null;
        } while (t > 0);

        GEvents.ActionEvent<ParentalControlUiShowed>.Call(new ParentalControlUiShowed(true));
    }

    void DisplayKeyboard()
    {
        m_keyboard = TouchScreenKeyboard.Open(m_answer, TouchScreenKeyboardType.NumberPad);
    }

    void AdjustContentPosition()
    {
        switch (Offset.Pivot)
        {
            case OffsetPivot.Top:

                var c = Camera.main;
                // With an orthographic main camera, hh is the visible height and th is half the
                // space left above a centred background; the content sits Offset.Value below that.
                // For example, size 5 gives hh 10, a background height of 6 gives th 2, and Value
                // 0.5 places the content at y 1.5.
                var hh = c.orthographicSize*2;
                var sh = SpriteBack.height;
                var th = (hh-sh)/2f;
                WindowContent.transform.localPosition = new Vector3(0, th-Offset.Value, 0);

                break;
            case OffsetPivot.Center:

                WindowContent.transform.localPosition = new Vector3(0, Offset.Value, 0);
                break;
        }
    }


    public void ShowWindow(Action<bool> callback)
    {
        m_callback = callback;
        // Each show draws a new question and clears the previous answer and failure text before
        // the fade starts.
        m_currentQuestion = m_questionGenerator();
        TextQuestion.text = Logs.Fmt("{0} = ", m_currentQuestion.Question);
        m_answer = string.Empty;
        RefreshAnswerText();
        FailText.SetActive(false);

        AdjustContentPosition();

        StartCoroutine(AppearWindow_Routine());
    }
}
