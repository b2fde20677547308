/*
 * Shows a rating window when the server sends a "RateApp"/"show" response, fades it in, and
 * reports the player's choice. ShowWindow first asks OpenedWindowManager to open the window and
 * starts the fade coroutine only if that succeeds; the coroutine raises RateWindowAppear when it
 * ends. A DoRateApp event carries the choice. Rated goes through GameInfo's rating callback and is
 * reported and closed only if that callback confirms it. Other choices are reported and closed at
 * once. Each report goes to StatManager and to the server as "RateApp"/"rateChoice" with the
 * choice as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QUADARIO.ClientServer;

[RequireComponent(typeof(AutoSubscriber))]
[RequireComponent(typeof(AutoResponseSubscriber))]
public class RateApplicationControl : Singleton<RateApplicationControl>
{
  public enum AppRateState
  {
    NotRated = 0,
    Rejected,
    Rated,
    Later
  }

  public class RateWindowAppear : GEvents.ActionEvent<RateWindowAppear>
  {
  }

  public class DoRateApp : GEvents.ActionEvent<DoRateApp>
  {
    public AppRateState RateState;
  }

  public GameObject RateWindow;
  public List<RuntimePlatform> WorkPlatforms = new List<RuntimePlatform>();

  //====================================================
  // Singleton<> overrides:
  //====================================================
  protected override void OnAwake()
  {
    // The window starts hidden, so IsVisible reads false until ShowWindow activates it.
    RateWindow.SetActive(false);
  }

  public bool IsVisible
  {
    get
    {
      return RateWindow.activeSelf;
    }
  }

  [ResponseHandler("RateApp", "show")]
  void HandleRateAppShow()
  {
    ShowWindow();
  }

  [GEvents.EventHandler]
  void HandleDoRateApp(DoRateApp ev)
  {
    // Maps the choice to the string sent to the server. NotRated falls to the default branch and
    // throws before StatManager or the server is told anything.
    Action<AppRateState> notifyRated = (AppRateState state) =>
    {
      string stateString = string.Empty;
      switch (state)
      {
        case AppRateState.Later: stateString = "Later"; break;
        case AppRateState.Rejected: stateString = "Rejected"; break;
        case AppRateState.Rated: stateString = "Rated"; break;
        default: throw new Exception(Logs.Fmt("Invalid rate choice: {0}", state));
      }
      Singleton<StatManager>.Instance.RateEvent(state);
      Singleton<ServerInteraction>.Instance.DoRequest("RateApp", "rateChoice", new SingleValueData<string>(stateString));
    };

    if (ev.RateState == AppRateState.Rated)
    {
      // If the callback reports false, nothing is sent and the window stays open for another
      // choice.
      GameInfo.DoRateAppWithCallback((bool isRated) =>
        {
          if (isRated)
          {
            notifyRated(AppRateState.Rated);
            CloseWindow();
          }
        });
    }
    else
    {
      notifyRated(ev.RateState);
      CloseWindow();
    }
  }

  IEnumerator AppearRateWindow_Routine()
  {
    RateWindow.SetActive(true);

    float alphaRender = 0.5f;
    float alphaSprite = 1.0f;
    float appearTime = 1.0f;
    float t = appearTime;

    List<exSprite> sprites = new List<exSprite>(RateWindow.GetComponentsInChildren<exSprite>());
    List<MeshRenderer> renderers = new List<MeshRenderer>(RateWindow.GetComponentsInChildren<MeshRenderer>());
    // Mesh renderers on objects that also carry an exSprite are dropped, so those objects fade
    // only through their sprite colour and not a second time through their material.
    renderers.RemoveAll((MeshRenderer r) => { return r.gameObject.GetComponent<exSprite>() != null; });

    Func<Color, float, Color> setAlpha = (Color c, float b) => { return new Color(c.r, c.g, c.b, b); };

    while (true)
    {
      t -= Time.deltaTime;
      if (t < 0.0f)
      {
        t = 0.0f;
      }

      // progress runs from 0 to 1. With appearTime 1 and a 0.25 s frame, t drops from 1 to 0.75
      // and progress is 0.25. The targets are alpha 1.0 for sprites and 0.5 for the other
      // renderers.
      float progress = 1 - t / appearTime;

      sprites.ForEach((exSprite s) => { s.color = setAlpha(s.color, progress * alphaSprite); });
      renderers.ForEach((MeshRenderer r) => { r.material.SetColor("_Color", setAlpha(r.material.color, progress * alphaRender)); });

      yield return null;

      // The check comes after the yield, so the frame drawn at full alpha is shown before
      // RateWindowAppear fires.
      if (t <= 0.0f)
      {
        break;
      }
    }

    // Notify about window appearing is done
    GEvents.ActionEvent<RateWindowAppear>.Call();
  }

  void ShowWindow()
  {
    // If the manager refuses, the window stays inactive and no fade runs.
    if (!Singleton<OpenedWindowManager>.Instance.OpenWindow(this))
    {
      return;
    }

    StartCoroutine(AppearRateWindow_Routine());
  }

  void CloseWindow()
  {
    Singleton<OpenedWindowManager>.Instance.CloseWindow(this);
    RateWindow.SetActive(false);
  }
}
