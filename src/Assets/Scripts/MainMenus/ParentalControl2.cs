/*
 * A singleton NGUI dialog that asks a random question read from a text asset, answered by pressing
 * one of the AnswerButtons. On wake it parses the questions, attaches itself under the scene's
 * UIRoot, hides the panel and wires the button clicks. ShowControl then registers the dialog with
 * OpenedWindowManager, picks a new question and fades in. A button whose index equals the
 * question's integer answer closes with true; a wrong one shows the wrong label for a second and
 * switches question, and the close button yields false. Closing fades out, raises
 * ParentalControlUiShowed(false), unregisters the window and calls the stored callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SingletonResourcePrefab("Parental Control 2")]
public class ParentalControl2 : Singleton<ParentalControl2>
{
    class QuestionEntry
    {
        public string Question;
        public string Answer;
    }

    public GameObject ButtonClose;

    public TextAsset QuestionTexts;
    public UILabel LabelQuestion;
    public UILabel LabelWrong;
    public List<GameObject> AnswerButtons;

    public FadeUiHelper FadeHelper;

    /// <summary>
    /// Set by ShowControl and cleared just before it is invoked, so each show reports a single
    /// result.
    /// </summary>
    Action<bool> m_callback;
    QuestionEntry m_currentQuestion;
    Func<QuestionEntry> m_questionGenerator;
    string m_answer = string.Empty;

    protected override void OnAwake()
    {
        InitializeQuestions();

        var root = FindObjectOfType<UIRoot>();
        if (root == null)
        {
            Debug.LogError("Object with UIRoot-component not found within current scene");
        }
        else
        {
            transform.parent = root.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        var panel = gameObject.GetComponent<UIPanel>();
        // The panel starts invisible. IsOpened reads this alpha, and FadeHelper raises it through
        // the OnFade callback.
        panel.alpha = 0f;

        FadeHelper.OnFade += a => panel.alpha = a;

        LabelWrong.gameObject.SetActive(true);
        LabelWrong.alpha = 0;
        LabelQuestion.gameObject.SetActive(true);
        LabelQuestion.alpha = 1f;
        LabelQuestion.text = string.Empty;

        for (int i = 0; i < AnswerButtons.Count; i++)
        {
            GameObject b = AnswerButtons[i];
            // Copying i into a per-iteration local gives each click handler its own index; a
            // button's position in AnswerButtons is the answer it submits.
            int answer = i;
            UIEventListener.Get(b).onClick += _ => { TryAnswer(answer); };
        }

        UIEventListener.Get(ButtonClose).onClick += _ => { CloseWithResult(false); };

        NextQuestion();
    }

    void InitializeQuestions()
    {
        // Each non-blank line must contain exactly one '=' separating question from answer; for
        // example, "2 + 3 = 5" gives question "2 + 3" and answer "5". Trim also strips a trailing
        // '\r', and any other line is logged and skipped.
        string[] questionTexts = QuestionTexts.text.Split('\n');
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
    }

    // Public
    public bool IsOpened
    {
        // Open means the panel alpha is above zero, so a window that is still fading counts as
        // open.
        get { return gameObject.GetComponent<UIPanel>().alpha > 0; }
    }

    public void ShowControl(Action<bool> callback)
    {
        OpenedWindowManager.Instance.OpenSecondary(this);

        EnableButtons(true);

        m_callback = callback;
        // A fresh question is drawn on every show, even though OnAwake already picked one.
        NextQuestion();

        FadeHelper.FadeIn(0.5f);
    }

    // Private

    Coroutine ShowWidget(UIWidget widget, bool show)
    {
        // Returns null when the widget is already at the target alpha, so yielding on the result
        // only waits a frame. Otherwise it fades linearly over 0.2 s using a realtime delta.
        if ((show && widget.alpha == 1) || ((!show) && widget.alpha == 0))
        {
            return null;
        }

        float from = widget.alpha;
        float to = (!show) ? (0f) : (1f);

        return StartCoroutine(MotionHelper.ChangeLinear(from, to, 0.2f, MotionHelper.GetRealtimeDelta(),
            a => widget.alpha = a));
    }

    void NextQuestion()
    {
        m_currentQuestion = m_questionGenerator();
        LabelQuestion.text = Logs.Fmt("{0} ?", m_currentQuestion.Question);
    }

    void EnableButtons(bool enable)
    {
        AnswerButtons.ForEach(b => { b.GetComponent<UIButton>().isEnabled = enable; });
    }

    void EnableClose(bool enable)
    {
        if (enable)
        {
            UIEventListener.Get(ButtonClose).onClick += _ => { CloseWithResult(false); };
        }
        else
        {
            UIEventListener.Get(ButtonClose).onClick = null;
        }
    }

    /// <summary>
    /// Answer and close buttons are disabled for the whole sequence, so no answer or close can
    /// start mid-animation. The question fades out, the wrong label fades in and holds for a
    /// second, then a new question fades in as the wrong label fades out.
    /// </summary>
    IEnumerator ShowWrong_Routine()
    {
        EnableButtons(false);
        EnableClose(false);

        ShowWidget(LabelQuestion, false);

        yield return ShowWidget(LabelWrong, true);
        yield return new WaitForSeconds(1f);

        NextQuestion();
        ShowWidget(LabelQuestion, true);

        yield return ShowWidget(LabelWrong, false);

        EnableButtons(true);
        EnableClose(true);
    }

    void TryAnswer(int answer)
    {
        // int.Parse throws if the answer text is not an integer, and an answer at or beyond the
        // button count can never be matched.
        if (int.Parse(m_currentQuestion.Answer) == answer)
        {
            CloseWithResult(true);
        }
        else
        {
            StartCoroutine(ShowWrong_Routine());
        }
    }

    IEnumerator CloseWithResult_Routine(bool result)
    {
        // Only the answer buttons are disabled; the close button stays wired, and pressing it
        // restarts this routine through CloseWithResult.
        EnableButtons(false);

        yield return FadeHelper.FadeOut(0.5f);        

        GEvents.ActionEvent<ParentalControlUiShowed>.Call(new ParentalControlUiShowed(false));
        OpenedWindowManager.Instance.CloseSecondary(this);

        // The callback is cleared before it is called, so a repeated or reentrant close cannot
        // report twice.
        if (!ReferenceEquals(m_callback, null))
        {
            var callback = m_callback;
            m_callback = null;
            callback(result);
        }
    }

    void CloseWithResult(bool result)
    {
        // Stopping all coroutines first cancels a running wrong-answer sequence or an earlier
        // close, so only this close proceeds.
        StopAllCoroutines();
        StartCoroutine(CloseWithResult_Routine(result));
    }
}
