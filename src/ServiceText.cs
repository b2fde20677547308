/*
 * Drives two optional text objects, a task text and a progress text, through global events. Each
 * handler does nothing if its target GameObject is unassigned, and otherwise passes the change to
 * the object's TextArea through ObjectUtils.SafeAccessComponent. Progress text works in two steps.
 * SetProgressText stores a format string and may also set literal text. SetDefaultProgress later
 * fills that format with processed and total counts. SetDefaultProgress sent before a non-empty
 * format is stored only logs a warning. The static Call helpers build and raise an event from a
 * single value.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class ServiceText : MonoBehaviour
{
  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class SetTaskText : GEvents.ActionEvent<SetTaskText>
  {
    public string Text;

    public static void Call(string text)
    {
      var ev = new SetTaskText();
      ev.Text = text;
      GEvents.ActionEvent<SetTaskText>.Call(ev);
    }
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class SetProgressText : GEvents.ActionEvent<SetProgressText>
  {
    /// <summary>
    /// Text defaults to empty, so an event that sets only FormattedText also blanks the shown text;
    /// only an explicit null leaves it untouched.
    /// </summary>
    public string Text = string.Empty;
    public string FormattedText = string.Empty;
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class SetDefaultProgress : GEvents.ActionEvent<SetDefaultProgress>
  {
    public int Total;
    public int Processed;
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class ShowTaskText : GEvents.ActionEvent<ShowTaskText>
  {
    public bool Show;

    public static void Call(bool show)
    {
      var ev = new ShowTaskText();
      ev.Show = show;
      GEvents.ActionEvent<ShowTaskText>.Call(ev);
    }
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class ShowProgressText : GEvents.ActionEvent<ShowProgressText>
  {
    public bool Show;

    public static void Call(bool show)
    {
      var ev = new ShowProgressText();
      ev.Show = show;
      GEvents.ActionEvent<ShowProgressText>.Call(ev);
    }
  }

  public GameObject TaskText;
  public GameObject ProgressText;
  public bool UseProgressText = true;

  /// <summary>
  /// Replaced by every SetProgressText, so one sent with an empty FormattedText turns
  /// SetDefaultProgress back into a warning until a new format arrives.
  /// </summary>
  string m_progressTextFormat = string.Empty;

  //====================================================
  // MonoBehavior overrides:
  //====================================================
  void Awake()
  {
    if (TaskText != null)
    {
      // The task text is always activated, while the progress text is active only when
      // UseProgressText is set.
      TaskText.SetActive(true);
    }

    if (ProgressText != null)
    {
      ProgressText.SetActive(UseProgressText);
    }
  }

  [GEvents.EventHandler]
  void HandlePageAppear(Page.PageAppear ev)
  {
    if (TaskText != null)
    {
      // On each Page.PageAppear, such as the one ScreenFader raises after its first fade-out, the
      // task text gets a 15-degree punch rotation about z lasting 3 seconds.
      iTween.PunchRotation(TaskText, 15.0f * Vector3.forward, 3.0f);
    }
  }

  [GEvents.EventHandler]
  void HandleSetTaskText(SetTaskText ev)
  {
    if (TaskText != null)
    {
      ObjectUtils.SafeAccessComponent<TextArea>(TaskText, (TextArea text) => { text.SetText(ev.Text); });
    }
  }

  [GEvents.EventHandler]
  void HandleSetProgressText(SetProgressText ev)
  {
    m_progressTextFormat = ev.FormattedText;
    if (ev.Text != null && ProgressText != null)
    {
      ObjectUtils.SafeAccessComponent<TextArea>(ProgressText, (TextArea text) => { text.SetText(ev.Text); });
    }
  }

  [GEvents.EventHandler]
  void HandleSetDefaultProgress(SetDefaultProgress ev)
  {
    if (string.IsNullOrEmpty(m_progressTextFormat))
    {
      Debug.LogWarning(
        "Attempt to set default progress text, but formatted isn't specified - call ServiceText.SetProgressText with FormattedText property !");
      return;
    }

    try
    {
      // Processed fills {0} and Total fills {1}. For example, "{0} of {1}" with 3 and 10 gives "3
      // of 10". A format naming {2} or malformed braces throws FormatException, which is caught
      // and logged, and the shown text stays as it was.
      string progressText = string.Format(m_progressTextFormat, ev.Processed, ev.Total);
      if (ProgressText != null)
      {
        ObjectUtils.SafeAccessComponent<TextArea>(ProgressText, (TextArea text) => { text.SetText(progressText); });
      }
    }
    catch (System.FormatException)
    {
      Debug.LogError(Logs.Fmt("Fail to set progress text, because format is invalid [{0}]", m_progressTextFormat));
    }
  }

  [GEvents.EventHandler]
  void HandleShowTaskText(ShowTaskText ev)
  {
    if (TaskText != null)
    {
      // Visibility goes through TextArea.IsVisible, so the GameObject itself stays active.
      ObjectUtils.SafeAccessComponent<TextArea>(TaskText, (TextArea text) => { text.IsVisible = ev.Show; });
    }
  }

  [GEvents.EventHandler]
  void HandleShowProgressText(ShowProgressText ev)
  {
    if (ProgressText != null)
    {
      ObjectUtils.SafeAccessComponent<TextArea>(ProgressText, (TextArea text) => { text.IsVisible = ev.Show; });
    }
  }
}
