using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The page (a game scene): page events, named page events, page input (the Touched message) and scene switching
/// </summary>
[RequireComponent(typeof(AutoSubscriber))]
public class Page : MonoBehaviour
{
    /// <summary>
    /// Marks a component whose object gets the Touched message even while the page input is off
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class AcquireInputEventsAttribute : Attribute
    {
    }

    /// <summary>
    /// The page has faded in
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PageAppear : GEvents.ActionEvent<PageAppear>
    {
    }

    /// <summary>
    /// The teller has told the task for the first time: the game starts
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class StartTellerIsDone : GEvents.ActionEvent<StartTellerIsDone>
    {
    }

    /// <summary>
    /// The page's game is done
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class GameIsDone : GEvents.ActionEvent<GameIsDone>
    {
    }

    /// <summary>
    /// Load a scene by name, or by index if the name is empty
    /// </summary>
    public class ActivateScene : GEvents.ActionEvent<ActivateScene>
    {
        public string SceneName = string.Empty;
        public int SceneIndex = -1;
    }

    /// <summary>
    /// Load the page after this one (the menu after the last page)
    /// </summary>
    public class ActivateNextScene : GEvents.ActionEvent<ActivateNextScene>
    {
    }

    /// <summary>
    /// A named page event, raised by its uid (PageCalls.RaiseEvent) or name (RaiseEventByName)
    /// </summary>
    [Serializable]
    public class PageEvent
    {
        public string Uid = string.Empty;
        public string Name = string.Empty;
    }

    /// <summary>
    /// Index of the page, -1: the loaded level
    /// </summary>
    public int SceneIndex = -1;
    public bool IsMenuScene = false;
    public List<PageEvent> Events = new List<PageEvent>();

    private static Page m_instance;
    private bool m_inputIsEnabled = true;
    private bool m_sceneIsActivated = false;
    private Dictionary<string, List<Action<string>>> m_eventHandlers = new Dictionary<string, List<Action<string>>>();

    public static Page I
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = (Page)FindObjectOfType(typeof(Page));
                if (m_instance != null)
                {
                    m_instance.TakeLoaderPageIndex();
                }
            }
            return m_instance;
        }
    }

    private int CurrentSceneIndex
    {
        get { return SceneIndex >= 0 ? SceneIndex : Application.loadedLevel; }
    }

    private void Awake()
    {
        m_instance = this;
        TakeLoaderPageIndex();
    }

    /// <summary>
    /// The page opened by a SceneLoader takes the loader's level as its index (once: later pages do not)
    /// </summary>
    private void TakeLoaderPageIndex()
    {
        object index = CrossPageData.TakeData("OverridePageIndex");
        if (index != null && SceneIndex < 0)
        {
            SceneIndex = (int)index;
        }
    }

    public string GetEventName(string eventUid)
    {
        var pageEvent = Events.Find(e => e.Uid == eventUid);
        return pageEvent != null ? pageEvent.Name : eventUid;
    }

    public void RaiseEventByName(string eventName)
    {
        var pageEvent = Events.Find(e => e.Name == eventName);
        RaiseEvent(pageEvent != null ? pageEvent.Uid : eventName);
    }

    private void RaiseEvent(string eventUid)
    {
        string eventName = GetEventName(eventUid);
        Debug.Log(Logs.Fmt("Page event '{0}'", eventName));
        List<Action<string>> handlers;
        if (m_eventHandlers.TryGetValue(eventUid, out handlers))
        {
            new List<Action<string>>(handlers).ForEach(handler => handler(eventName));
        }
    }

    private static bool AcquiresInputEvents(GameObject obj)
    {
        foreach (var component in obj.GetComponents<Component>())
        {
            if (component != null && Attribute.IsDefined(component.GetType(), typeof(AcquireInputEventsAttribute), true))
            {
                return true;
            }
        }
        return false;
    }

    #region Event Handlers

    [GEvents.EventHandler]
    private void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        var pick = new PickingHelper.PickAtScreen();
        pick.PickAt = ev.Position;
        pick.Filter = obj => m_inputIsEnabled || AcquiresInputEvents(obj);
        GameObject picked = PickingHelper.PickAtScreen.Call(pick);
        if (picked != null)
        {
            picked.SendMessage("Touched", SendMessageOptions.DontRequireReceiver);
        }
    }

    [GEvents.EventHandler]
    private void HandleEnablePageInput(PageInput.EnablePageInput ev)
    {
        m_inputIsEnabled = ev.Enable;
    }

    [GEvents.EventHandler]
    private void HandleRaiseEvent(PageCalls.RaiseEvent ev)
    {
        RaiseEvent(ev.EventUid);
    }

    [GEvents.EventHandler]
    private void HandleSubscribeToEvent(PageCalls.SubscribeToEvent ev)
    {
        List<Action<string>> handlers;
        if (!m_eventHandlers.TryGetValue(ev.EventUid, out handlers))
        {
            handlers = new List<Action<string>>();
            m_eventHandlers.Add(ev.EventUid, handlers);
        }
        handlers.Add(ev.Handler);
    }

    [GEvents.EventHandler]
    private void HandlePageAppear(PageAppear ev)
    {
        Debug.Log(Logs.Fmt("Page {0}: faded in, the page appears", CurrentSceneIndex));
    }

    [GEvents.EventHandler]
    private void HandleStartTellerIsDone(StartTellerIsDone ev)
    {
        Debug.Log(Logs.Fmt("Page {0}: the teller is done, the game starts", CurrentSceneIndex));
    }

    [GEvents.EventHandler]
    private void HandleGameIsDone(GameIsDone ev)
    {
        Debug.Log(Logs.Fmt("Page {0}: the game is done", CurrentSceneIndex));
    }

    [GEvents.EventHandler]
    private void HandleActivateScene(ActivateScene ev)
    {
        if (!string.IsNullOrEmpty(ev.SceneName))
        {
            LoadScene(ev.SceneName, () => Application.LoadLevel(ev.SceneName));
        }
        else if (ev.SceneIndex >= 0)
        {
            LoadScene(ev.SceneIndex.ToString(), () => Application.LoadLevel(ev.SceneIndex));
        }
    }

    [GEvents.EventHandler]
    private void HandleActivateNextScene(ActivateNextScene ev)
    {
        int nextIndex = CurrentSceneIndex + 1;
        if (nextIndex > GameInfo.PagesCount)
        {
            GameInfo.GameIsCompleted = true;
            nextIndex = 0;
        }
        else if (GameInfo.GetGameProgress() < nextIndex)
        {
            GameInfo.SetGameProgress(nextIndex);
        }

        var gameInfo = Singleton<GameInfo>.Instance;
        if (!gameInfo.GameIsUnlocked && nextIndex > gameInfo.FreeLevelsCount)
        {
            // the shop brings the player to the first paid page after the purchase
            LoadScene(gameInfo.Scene_Shop, () => Application.LoadLevel(gameInfo.Scene_Shop));
            return;
        }
        LoadScene(nextIndex.ToString(), () => Application.LoadLevel(nextIndex));
    }

    #endregion

    #region Page log

    [GEvents.EventHandler]
    private void HandleFadeInDone(ScreenFader.FadeInDone ev)
    {
        Debug.Log(Logs.Fmt("Page {0}: faded out", CurrentSceneIndex));
    }

    [GEvents.EventHandler]
    private void HandleTellerStarted(TellerControl.TellerStarted ev)
    {
        Debug.Log(Logs.Fmt("Page {0}: the teller tells", CurrentSceneIndex));
    }

    #endregion

    /// <summary>
    /// Fades the page out (if it has a fader) and loads the scene, once
    /// </summary>
    private void LoadScene(string scene, Action loadLevel)
    {
        if (m_sceneIsActivated)
        {
            return;
        }
        m_sceneIsActivated = true;
        m_inputIsEnabled = false;
        Debug.Log(Logs.Fmt("Page {0}: activate scene {1}", CurrentSceneIndex, scene));

        if (FindObjectOfType(typeof(ScreenFader)) == null)
        {
            loadLevel();
            return;
        }
        var fade = new ScreenFader.StartFade();
        fade.HowFade = ScreenFader.FadeType.In;
        fade.FadeDone = loadLevel;
        ScreenFader.StartFade.Call(fade);
    }
}
