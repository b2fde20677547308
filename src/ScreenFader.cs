/*
 * Fades a full-screen plane of FadeColor in front of the main camera. Start builds the plane,
 * waits InitialFadeDelay, fades it out to reveal the scene, then raises Page.PageAppear. A
 * StartFade event runs one or two basic fades in the requested order. After each basic fade,
 * FadeOutDone or FadeInDone is raised globally, then the matching per-event callback runs, and
 * FadeDone runs last. "In" makes the plane opaque; "out" makes it transparent and disables its
 * renderer.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class ScreenFader : MonoBehaviour
{
  public enum FadeType
  {
    In = 0,
    Out,
    InOut,
    OutIn,
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
  public class StartFade : GEvents.ActionEvent<StartFade>
  {
    public FadeType HowFade = FadeType.In;
    public Action FadeDone;
    public Action FadeInDone;
    public Action FadeOutDone;
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
  public class FadeOutDone : GEvents.ActionEvent<FadeOutDone>
  {
  }

  [GEvents.EventDescriptionAttribute(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
  public class FadeInDone : GEvents.ActionEvent<FadeInDone>
  {
  }

  public Material PlaneMaterial;
  public Color FadeColor = Color.white;
  public float FadeTime = 0.5f;
  public float InitialFadeDelay = 0.5f;

  void Initialize()
  {
    Camera cam = Camera.main;
    // Twice orthographicSize is the visible height, so 2.2 makes the plane 10% taller than the
    // view and its edges stay off screen.
    float planeHeight = cam.orthographicSize * 2.2f;
    float planeWidth = planeHeight * (cam.pixelWidth / cam.pixelHeight);
    MeshRenderer renderer = ObjectUtils.GetOrAddComponent<MeshRenderer>(gameObject);
    renderer.material = PlaneMaterial;
    renderer.material.color = FadeColor;
    MeshFilter filter = ObjectUtils.GetOrAddComponent<MeshFilter>(gameObject);
    filter.mesh = GeomUtils.CreatePlaneMesh(planeWidth, planeHeight);
    // Offset along world z by the camera's near clip distance plus 0.1.
    transform.position = cam.transform.position + new Vector3(0.0f, 0.0f, cam.nearClipPlane + 0.1f);
  }

  [GEvents.EventHandler]
  void HandleStartFade(StartFade ev)
  {
    StartCoroutine(Fade_Routine(ev.HowFade, ev.FadeDone, ev.FadeInDone, ev.FadeOutDone));
  }

  IEnumerator Start()
  {
    Initialize();

    if (InitialFadeDelay > 0.0f)
    {
      yield return new WaitForSeconds(InitialFadeDelay);
    }

    // Initialize leaves the material at full FadeColor, so the screen starts covered, and this
    // fade-out uncovers it before PageAppear is raised.
    yield return StartCoroutine(Fade_Routine(
      FadeType.Out,
      () =>
    {
      GEvents.ActionEvent<Page.PageAppear>.Call();
    },
      null,
      null));
  }

  IEnumerator Fade_Routine(FadeType fadeType, Action doneCallback, Action fadeInDone, Action fadeOutDone)
  {
    // These wrappers let StartFade leave either callback null.
    Action callFadeInDone = () =>
      {
        if (fadeInDone != null)
        {
          fadeInDone();
        }
      };
    Action callFadeOutDone = () =>
      {
        if (fadeOutDone != null)
        {
          fadeOutDone();
        }
      };

    // A value outside the four cases runs no fade but still reaches doneCallback.
    switch (fadeType)
    {
      case FadeType.In:
        yield return StartCoroutine(BasicFade_Routine(false));
        callFadeInDone();
        break;
      case FadeType.Out:
        yield return StartCoroutine(BasicFade_Routine(true));
        callFadeOutDone();
        break;
      case FadeType.InOut:
        yield return StartCoroutine(BasicFade_Routine(false));
        callFadeInDone();
        yield return StartCoroutine(BasicFade_Routine(true));
        callFadeOutDone();
        break;
      case FadeType.OutIn:
        yield return StartCoroutine(BasicFade_Routine(true));
        callFadeOutDone();
        yield return StartCoroutine(BasicFade_Routine(false));
        callFadeInDone();
        break;
    }

    if (doneCallback != null)
    {
      doneCallback();
    }
  }

  IEnumerator BasicFade_Routine(bool fadeOut)
  {
    // Re-enabled here because a finished fade-out disables the renderer, and a later fade-in would
    // otherwise stay invisible.
    renderer.enabled = true;
    float t = 0.0f;

    Color targetColor = FadeColor;
    targetColor.a = 0.0f;
    bool isDone = false;

    while (true)
    {
      t += Time.deltaTime;
      if (t > FadeTime)
      {
        t = FadeTime;
      }

      // Worked example with FadeTime 0.5 and t 0.125, which gives 0.25. A fade-out is then 25% of
      // the way to transparent. A fade-in flips this to 0.75, so the plane is still mostly
      // transparent.
      float percent = t / FadeTime;
      if (!fadeOut)
      {
        percent = 1 - percent;
      }

      renderer.material.color = Color.Lerp(FadeColor, targetColor, percent);
      // On the frame t reaches FadeTime the loop exits without yielding, so the final colour and
      // the done events fall in the same frame.
      isDone = t >= FadeTime;
      if (!isDone)
      {
        yield return null;
      }
      else
      {
        break;
      }
    }

    if (fadeOut)
    {
      renderer.enabled = false;
      // These global events fire before Fade_Routine calls the per-event callbacks.
      GEvents.ActionEvent<FadeOutDone>.Call();
    }
    else
    {
      GEvents.ActionEvent<FadeInDone>.Call();
    }
  }
}
