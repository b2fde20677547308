/*
 * Shows a teller icon that grows while a tale's text area scales in and its speech plays, then
 * shrinks back when the tale ends. SetTale and SetMultipartTale fill m_tale. TaleEvent, any touch
 * and the end of the last part's sound call ShowTale. ShowTale ignores a call while a scale tween
 * runs or when the tale is already in the requested state. Showing sets the first part's text and
 * starts PlayTalePart(0), which chains parts through the "TellerSpeech" channel's stop handler.
 * Hiding stops that channel, shrinks both objects, then runs the done callbacks and raises
 * TellerFinished. Sizes come from the CustomSizes entry matching the screen aspect ratio, or from
 * the component's own fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class TellerControl : MonoBehaviour
{
  [Serializable]
  public class TalePart
  {
    public string Sound;
    public string Text = string.Empty;
  }

  [Serializable]
  public class ElementsCustomSize
  {
    public bool UsePosition = false;
    public float ScreenAspectRatio = 1.0f;
    public float IconDefaultSize = 1.0f;
    public float IconGrowSize = 1.0f;
    /// <summary>
    /// A negative value here makes GetElementsSize fall back to the component's TaleAreaGrowSize;
    /// the same holds for the two icon sizes.
    /// </summary>
    public float TaleAreaGrowSize = -1.0f;
    public Vector3 ControlPosition = Vector3.zero;

    /// <summary>
    /// Copies only the three sizes; the other fields keep their defaults on the copy.
    /// GetElementsSize patches negative values on this copy, so the serialized entry is left
    /// unchanged.
    /// </summary>
    public ElementsCustomSize Clone()
    {
      ElementsCustomSize clone = new ElementsCustomSize();
      clone.TaleAreaGrowSize = TaleAreaGrowSize;
      clone.IconDefaultSize = IconDefaultSize;
      clone.IconGrowSize = IconGrowSize;
      return clone;
    }
  }

  public enum TaleEventType
  {
    Show,
    Hide,
    Switch
  }

  public class TaleEvent : GEvents.ActionEvent<TaleEvent>
  {
    public static void Show(Action callback = null)
    {
      var e = new TaleEvent();
      e.Event = TaleEventType.Show;
      e.DoneCallback = callback;
      GEvents.ActionEvent<TaleEvent>.Call(e);
    }

    public static void Hide(Action callback = null)
    {
      var e = new TaleEvent();
      e.Event = TaleEventType.Hide;
      e.DoneCallback = callback;
      GEvents.ActionEvent<TaleEvent>.Call(e);
    }

    public static void Switch(Action callback = null)
    {
      var e = new TaleEvent();
      e.Event = TaleEventType.Switch;
      e.DoneCallback = callback;
      GEvents.ActionEvent<TaleEvent>.Call(e);
    }

    /// <summary>
    /// The helpers always overwrite this; Switch applies only to events built directly.
    /// </summary>
    public TaleEventType Event = TaleEventType.Switch;
    public Action DoneCallback;
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
  public class TellerStarted : GEvents.ActionEvent<TellerStarted>
  {
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
  public class TellerFinished : GEvents.ActionEvent<TellerFinished>
  {
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class SetTale : GEvents.ActionEvent<SetTale>
  {
    public string TaleSound;
    public string TaleText = string.Empty;
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class SetMultipartTale : GEvents.ActionEvent<SetMultipartTale>
  {
    public static void Call(IEnumerable<TalePart> tale)
    {
      SetMultipartTale ev = new SetMultipartTale();
      ev.TaleParts = tale;
      GEvents.ActionEvent<SetMultipartTale>.Call(ev);
    }

    public IEnumerable<TalePart> TaleParts;
  }

  public const string TellerSpeechChannel = "TellerSpeech";
  public GameObject TellerIcon;
  public GameObject TaleArea;
  public bool UseSpeechAsLoudestChannel;

  public float IconDefaultSize = 0.75f;
  public float IconGrowSize = 1.0f;
  public float TaleAreaGrowSize = 1.0f;

  public float ProcessingTime = 0.5f;
  public float SpeechVolume = 1.0f;
  public List<ElementsCustomSize> CustomSizes = new List<ElementsCustomSize>();

  List<TalePart> m_tale = new List<TalePart>();
  bool m_taleIsActive = false;
  /// <summary>
  /// Set while hiding so the stop that StopChannel causes does not advance to the next part or hide
  /// a second time.
  /// </summary>
  bool m_stopTaleMode = false;
  /// <summary>
  /// True from the start of a scale tween until its oncomplete runs; ShowTale returns early
  /// meanwhile.
  /// </summary>
  bool m_isProcessed = false;
  /// <summary>
  /// Callback passed when the tale was shown, run once by whichever hide ends that showing.
  /// </summary>
  Action m_currentDoneCallback = null;
  /// <summary>
  /// Page.StartTellerIsDone is raised only after the first completed hide.
  /// </summary>
  bool m_isFirstTime = true;

  //====================================================
  // MonoBehavior overrides:
  //====================================================
  void Awake()
  {
    // Without both objects the component deactivates its own GameObject and skips the rest of
    // setup.
    if (TaleArea == null || TellerIcon == null)
    {
      Debug.LogError(
        Logs.Fmt(
          "Taller Control isn't initialized - controlled objects isn't specified ! Check [{0}]",
          gameObject));

      gameObject.SetActive(false);
      return;
    }

    // The area starts at zero scale and inactive, so a show scales it up from nothing.
    TaleArea.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
    TaleArea.SetActive(false);
    TellerIcon.SetActive(true);
    float defaultIconSize = GetIconDefaultSize();
    TellerIcon.transform.localScale = new Vector3(defaultIconSize, defaultIconSize, 1.0f);
  }

  void Start()
  {
    // The speech channel is created only if missing. It is set to play one sound at a time, reject
    // duplicates, and fade over 1 second.
    bool hasTellerSpeechChannel = Sounds.GetChannel.Call(TellerSpeechChannel) != null;
    if (!hasTellerSpeechChannel)
    {
      Sounds.AddChannel data = new Sounds.AddChannel();
      data.ChannelName = TellerSpeechChannel;
      var channel = GEvents.FuncEvent<Sounds.AddChannel, SoundChannel2>.Call(data);
      channel.AllowSoundsDuplication = false;
      channel.IsSingleSound = true;
      channel.FadeTime = 1.0f;
    }
  }

  [GEvents.EventHandler]
  void HandleBeforeSoundStarted(Sounds.SoundStarted ev)
  {
    // While teller speech plays, the speech channel is made loudest if the option is set; on stop
    // an empty name is passed in its place.
    if (ev.Channel == TellerSpeechChannel && UseSpeechAsLoudestChannel)
    {
      Sounds.SetLoudestChannel.Call(TellerSpeechChannel);
    }
  }

  [GEvents.EventHandler]
  void HandleAfterSoundStoped(Sounds.SoundStoped ev)
  {
    if (ev.Channel == TellerSpeechChannel && UseSpeechAsLoudestChannel)
    {
      Sounds.SetLoudestChannel.Call(string.Empty);
    }
  }

  [GEvents.EventHandler]
  void HandleSetTale(SetTale ev)
  {
    // Replace simple tale with multipart event message
    m_tale = new List<TalePart>()
    {
      new TalePart()
      {
        Sound = ev.TaleSound,
        Text = ev.TaleText
      },
    };

    // Unlike SetMultipartTale, this shows the text immediately, even before the tale is shown.
    SetTaleText(ev.TaleText);
  }

  [GEvents.EventHandler]
  void HandleSetMultipartTale(SetMultipartTale ev)
  {
    // Copies the parts into a new list, so later changes to the caller's sequence do not reach the
    // tale.
    m_tale = new List<TalePart>(ev.TaleParts);
  }

  void SetTaleText(string text)
  {
    TaleArea.GetComponent<TextArea>().SetText(text);
  }

  [GEvents.EventHandler]
  void HandleShowTale(TaleEvent ev)
  {
    switch (ev.Event)
    {
      case TaleEventType.Hide:
        ShowTale(false, ev.DoneCallback);
        break;
      case TaleEventType.Show:
        ShowTale(true, ev.DoneCallback);
        break;
      case TaleEventType.Switch:
        // m_taleIsActive flips when a tween starts, so a Switch during a tween is dropped by the
        // m_isProcessed check rather than reversing it.
        ShowTale(!m_taleIsActive, ev.DoneCallback);
        break;
    }
  }

  [GEvents.EventHandler]
  void HandleTouchBegan(InputEvents.TouchBegan ev)
  {
    // Hide tale on touch began
    ShowTale(false);
  }

  ElementsCustomSize GetElementsSize()
  {
    float currentAspect = (float)Screen.width / (float)Screen.height;
    float eps = 0.1f;
    // Worked example: at 1920x1080 the aspect ratio is about 1.78. An entry of 1.7 is within 0.1
    // and matches; 1.6 does not. The first matching entry in list order wins.
    var size = CustomSizes.Find((ElementsCustomSize e) => { return Mathf.Abs(currentAspect - e.ScreenAspectRatio) <= eps; });
    if (size == null)
    {
      size = new ElementsCustomSize
                    {
                      IconDefaultSize = IconDefaultSize,
                      IconGrowSize = IconGrowSize,
                      TaleAreaGrowSize = TaleAreaGrowSize
                    };
    }
    else
    {
      size = size.Clone();
    }

    // Each negative size falls back to the component's matching field.
    if (size.IconDefaultSize < 0.0f)
    {
      size.IconDefaultSize = IconDefaultSize;
    }

    if (size.IconGrowSize < 0.0f)
    {
      size.IconGrowSize = IconGrowSize;
    }

    if (size.TaleAreaGrowSize < 0.0f)
    {
      size.TaleAreaGrowSize = TaleAreaGrowSize;
    }

    return size;
  }

  float GetIconDefaultSize()
  {
    return GetElementsSize().IconDefaultSize;
  }

  float GetIconGrowSize()
  {
    return GetElementsSize().IconGrowSize;
  }

  float GetTaleAreaGrowSize()
  {
    return GetElementsSize().TaleAreaGrowSize;
  }

  void PlayTalePart(int index)
  {
    var part = m_tale[index];
    // ShowTale has already set part 0's text, so only later parts set text here.
    if (index > 0)
    {
      SetTaleText(part.Text);
    }

    var data = new Sounds.StartSound();
    data.Channel = TellerSpeechChannel;
    data.Sound = part.Sound;
    data.Volume = SpeechVolume;
    var soundGuid = GEvents.FuncEvent<Sounds.StartSound, GuidWrapper>.Call(data);
    // If the sound did not start, no stop handler is attached, so the chain halts and the tale
    // stays shown until something else hides it.
    if (soundGuid != Guid.Empty)
    {
      Sounds.SetSoundEventHandler.Call(soundGuid, Sounds.SoundEvent.Stoped, () =>
        {
          if (!m_stopTaleMode)
          {
            // Worked example with three parts: the stop of part 0 plays part 1, the stop of part 1
            // plays part 2, and the stop of part 2 hides the tale.
            if (index == m_tale.Count - 1)
            {
              // Hide teller after last speech end
              ShowTale(false);
            }
            else
            {
              PlayTalePart(index + 1);
            }
          }
        });
    }
  }

  public void ShowTale(bool showIt, Action doneCallback)
  {
    // An ignored call drops its doneCallback without invoking it.
    if (m_taleIsActive == showIt || m_isProcessed)
    {
      return;
    }

    // Only the first part's text counts. If it is empty, the area is activated but never scaled up
    // from zero.
    bool showText = m_tale.Count > 0 && !string.IsNullOrEmpty(m_tale[0].Text);

    Action<float, float, Action> playTransformation = (float iconTargetSize, float areaTargetSize, Action callback) =>
      {
        Action transformCompleted = () =>
        {
        m_isProcessed = false;
        if (callback != null)
          {
            callback();
          }
        };

      // Cleared again by transformCompleted, which iTween delivers through oncompleteparams to
      // TransformationComplete on this GameObject.
      m_isProcessed = true;

      if (showText)
      {
        iTween.ScaleTo(TaleArea,
                       Utils.Hash("scale", new Vector3(areaTargetSize, areaTargetSize, 1.0f),
                                  "time", ProcessingTime,
                                  "easetype", iTween.EaseType.easeOutQuad));
      }

      // Only the icon tween carries the completion callback; both tweens use ProcessingTime, so
      // they end together.
      iTween.ScaleTo(TellerIcon,
                     Utils.Hash("scale", new Vector3(iconTargetSize, iconTargetSize, 1.0f),
                                "time", ProcessingTime,
                                "easetype", iTween.EaseType.easeOutQuad,
                                "oncomplete", "TransformationComplete",
                                "oncompletetarget", this.gameObject,
                                "oncompleteparams", transformCompleted));
    };

    // The state flips before the tween, so a repeated request for the same state is ignored at
    // once.
    m_taleIsActive = showIt;
    if (m_taleIsActive)
    {
      m_stopTaleMode = false;
      GEvents.ActionEvent<TellerStarted>.Call();
      m_currentDoneCallback = doneCallback;
      TaleArea.SetActive(true);
      var taleHead = m_tale.Count > 0 ? m_tale[0] : null;
      if (m_tale.Count > 0)
      {
        // Set the head part's text (a multipart tale's later parts replace it)
        SetTaleText(taleHead.Text);
      }

      if (taleHead != null)
      {
        PlayTalePart(0);
      }

      // The show tween has no callback. The caller's callback waits in m_currentDoneCallback until
      // the next completed hide.
      playTransformation(GetIconGrowSize(), GetTaleAreaGrowSize(), null);
    }
    else
    {
      m_stopTaleMode = true;
      Sounds.StopChannel.Call(TellerSpeechChannel);
      // The icon returns to its default size and the area shrinks to zero before being
      // deactivated.
      playTransformation(GetIconDefaultSize(), 0.0f,
                         () =>
                         {
                           TaleArea.SetActive(false);
                           if (m_currentDoneCallback != null)
                           {
                             // Cleared before the call, so a callback that starts a new show and
                             // stores a new callback does not have it overwritten or run twice.
                             var callMe = m_currentDoneCallback;
                             m_currentDoneCallback = null;
                             callMe();
                           }

                           if (doneCallback != null)
                           {
                             doneCallback();
                           }

                           GEvents.ActionEvent<TellerFinished>.Call();
                           if (m_isFirstTime)
                           {
                             m_isFirstTime = false;
                             GEvents.ActionEvent<Page.StartTellerIsDone>.Call();
                           }
                         });
    }
  }

  public void ShowTale(bool showIt)
  {
    ShowTale(showIt, null);
  }

  /// <summary>
  /// iTween invokes this by name with the oncompleteparams value, which is always the
  /// transformCompleted action built in ShowTale.
  /// </summary>
  void TransformationComplete(Action callback)
  {
    callback.Invoke();
  }
}
