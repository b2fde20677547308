/*
 * Shows and hides a panel of icons for other games. An "Advert"/"showOtherGames" response opens it
 * after 1.5 s if the data provider is ready, going through OpenedWindowManager. Opening also makes
 * the provider process its data, and the resulting data events create or update one icon per game
 * entry and lay them out in two lines. Icon textures arrive separately and are matched by uid.
 * While the panel is open, a touch that misses the background closes it, and the scroll methods
 * forward to the UIOtherGamesPanel child.
 */
using System;
using System.Collections.Generic;
using QUADARIO.ClientServer;
using UnityEngine;

[RequireComponent(typeof (AutoSubscriber))]
[RequireComponent(typeof (AutoResponseSubscriber))]
public class OtherGamesPanel2 : Singleton<OtherGamesPanel2>
{
    /// <summary>
    /// Selects how RepositionIcons fills the two lines: Rows fills the first line and then the
    /// second, while Columns fills top and bottom before moving right.
    /// </summary>
    public enum IconPositionOrderType
    {
        Rows,
        Columns,
    }

    public Transform GameIconsRoot;
    public GameObject OtherGameIconPrefab;
    public Texture DefaultIconTexture;
    public UIPanel Panel;
    public GameObject Background;
    public FadeUiHelper FadeHelper;
    public Camera WorkCamera;
    public float ShowPanelTime = 0.5f;

    //UI
    private bool m_alreadyAutoOpened = false;
    public bool IsOpened { get; private set; }
    public IconPositionOrderType IconPositionOrder = IconPositionOrderType.Rows;
    /// <summary>
    /// Horizontal step between icons; UIOtherGamesPanel also uses it as its scroll step per column.
    /// </summary>
    public float IconOffset = 170;
    /// <summary>
    /// Vertical step between the two icon lines.
    /// </summary>
    public float IconYOffset = 160;

    void Start()
    {
        IsOpened = false;
        // The prefab stays inactive as a template; each copy made in PrepareOtherGameIcons is
        // activated.
        OtherGameIconPrefab.SetActive(false);
        // The panel's alpha follows every value the fade helper reports, for fade-in and fade-out
        // alike.
        FadeHelper.OnFade += a => Panel.alpha = a;
        Panel.alpha = 0;
        // Icon colliders stay off while the panel is hidden, so hidden icons cannot be touched.
        ActivateIcons(false);
    }

    [ResponseHandler("Advert", "showOtherGames")]
    void HandleShowOtherGames()
    {
        Utils.DoWithDelay(this, 1.5f, () =>
        {
            if (Singleton<OtherGamesDataProvider2>.Instance.IsReady)
            {
                // After the first opening, later responses report the advert as shown without
                // trying to reopen the panel.
                if (m_alreadyAutoOpened || SetVisible(true))
                {
                    AdDisplayController.NotifyAdvertShowed();
                }
            }
        });
    }

    [GEvents.EventHandler]
    void HandleOtherGamesReady(OtherGamesEvents2.GamesCanBeProcessed ev)
    {
    }

    /// <summary>
    /// Returns true only when visibility actually changed; returns false if the panel is already in
    /// that state or OpenedWindowManager refuses to open it.
    /// </summary>
    bool SetVisible(bool visible)
    {
        if (IsOpened == visible)
        {
            return false;
        }

        if (visible)
        {
            if (!Singleton<OpenedWindowManager>.Instance.OpenWindow(this, true))
            {
                return false;
            }
        }
        else
        {
            Singleton<OpenedWindowManager>.Instance.CloseWindow(this);
        }

        if (visible)
        {
            // Set by any opening, including Show, not only by the server response.
            m_alreadyAutoOpened = true;
            Singleton<OtherGamesDataProvider2>.Instance.Process();
        }

        IsOpened = visible;

        if (visible)
        {
            ActivateIcons(true);
            // Each opening scrolls the strip back to its first page.
            var panel = gameObject.GetComponentInChildren<UIOtherGamesPanel>();
            if (panel != null)
            {
                panel.ResetPosition();
            }
            Singleton<StatManager>.Instance.OtherGamesPanelOpenedEvent();
            Panel.gameObject.SetActive(true);
            // Both fades take 80% of ShowPanelTime, which is 0.4 s by default.
            FadeHelper.FadeIn(ShowPanelTime * 0.8f);
            
        }
        else
        {
            ActivateIcons(false);
            FadeHelper.FadeOut(ShowPanelTime * 0.8f);
        }

        return true;
    }

    /// <summary>
    /// Toggles the colliders of the direct children of GameIconsRoot, which are the icons.
    /// </summary>
    private void ActivateIcons(bool activate)
    {
        for (int i = 0; i < GameIconsRoot.childCount; i++)
        {
            Transform icon = GameIconsRoot.GetChild(i);
            icon.collider.enabled = activate;
        }
    }

    public void Show()
    {
        SetVisible(true);
    }

    public void Close()
    {
        SetVisible(false);
    }
    public void ScrollNext()
    {
        var panel = gameObject.GetComponentInChildren<UIOtherGamesPanel>();
        panel.ScrollToNextIconsPage();
    }

    public void ScrollPrev()
    {
        var panel = gameObject.GetComponentInChildren<UIOtherGamesPanel>();
        panel.ScrollToPrevIconsPage();
    }

    void PrepareOtherGameIcons(List<OtherGamesDataProvider2.GameEntry> games)
    {
        // Matches icons to entries by title, so a repeated data event updates existing icons
        // instead of duplicating them; only new titles get a new instance.
        List<OtherGameIcon2> icons = new List<OtherGameIcon2>(GameIconsRoot.gameObject.GetComponentsInChildren<OtherGameIcon2>());

        int index = 0;
        games.ForEach(gameData =>
        {
            var existingIcon = icons.Find(ee => ee.Title == gameData.Title);
            if (existingIcon == null)
            {
                GameObject iconGo = (GameObject) Instantiate(OtherGameIconPrefab);
                // Gives names such as "Icon 01 (uid)"; the counter advances only for newly created
                // icons.
                iconGo.name = Logs.Fmt("Icon {0:00} ({1})", ++index, gameData.Uid);
                iconGo.transform.parent = GameIconsRoot;
                iconGo.transform.localScale = Vector3.one;
                iconGo.transform.localPosition = Vector3.zero;
                iconGo.SetActive(true);
                existingIcon = iconGo.GetComponent<OtherGameIcon2>();
            }

            existingIcon.SetGameData(gameData, DefaultIconTexture);
        });

        RepositionIcons();
    }

    public int TotalIconLines
    {
        // Icons are always laid out in two lines.
        get { return 2; }
    }

    public int TotalIcons
    {
        get { return GameIconsRoot.childCount; }
    }

    public int IconsPerLine
    {
        get
        {
            // For example, 7 icons give ceil(7 / 2) = 4 icons per line.
            return Mathf.CeilToInt((float) TotalIcons / TotalIconLines);
        }
    }

    private void RepositionIcons()
    {
        float iconOffset = 0;
        int iconsPerLine = IconsPerLine;
        int iconLine = 1;
        int currentLine = 1;
        // The first line sits at the prefab's local y; the second sits IconYOffset lower.
        float yOffset = OtherGameIconPrefab.transform.localPosition.y;
        float dy = yOffset;

        for (int i = 0; i < TotalIcons; i++)
        {
            Transform icon = GameIconsRoot.GetChild(i);

            icon.localPosition = new Vector3(iconOffset, dy, 0f);
            switch (IconPositionOrder)
            {
                // With 7 icons and 4 per line, icons 0 to 3 go at x = 0 to 3 × IconOffset on the
                // first line, and icons 4 to 6 at x = 0 to 2 × IconOffset on the second.
                case IconPositionOrderType.Rows:
                    iconOffset += IconOffset;
                    currentLine++;
                    if (currentLine > iconsPerLine)
                    {
                        // The last line never wraps, so any further icons keep extending it to the
                        // right.
                        if (iconLine < TotalIconLines)
                        {
                            iconLine++;
                            currentLine = 0;
                            iconOffset = 0f;
                            dy -= IconYOffset;
                        }
                    }
                    break;

                // Icon 0 goes at (0, y), icon 1 at (0, y − IconYOffset), and icon 2 at
                // (IconOffset, y), and so on.
                case IconPositionOrderType.Columns:
                    dy -= IconYOffset;
                    iconLine++;
                    if (iconLine > TotalIconLines)
                    {
                        dy = yOffset;
                        iconOffset += IconOffset;
                        iconLine = 1;
                    }
                    break;
            }
        }
    }

    [GEvents.EventHandler]
    void HandleGamesDataLoaded(OtherGamesEvents2.GamesDataLoaded ev)
    {
        PrepareOtherGameIcons(ev.GameEntries);
    }

    [GEvents.EventHandler]
    void HandleGamesIconLoaded(OtherGamesEvents2.GameIconLoaded ev)
    {
        List<OtherGameIcon2> icons = new List<OtherGameIcon2>(GameIconsRoot.gameObject.GetComponentsInChildren<OtherGameIcon2>());
        // If an icon event arrives for a uid with no icon yet, it only logs a warning.
        var icon = icons.Find(ee => ee.Uid == ev.Uid);
        if (icon != null)
        {
            icon.SetIconTexture(ev.TextureIcon);
        }
        else
        {
            Debug.LogWarning(Logs.Fmt("Notified that game icon loaded, but game entry isn't exist: '{0}'", ev.Uid));
        }
    }

    [GEvents.EventHandler]
    void HandleFinishInitializeData(OtherGamesEvents2.FinishInitializeData ev)
    {
        PrepareOtherGameIcons(ev.GameEntries);
    }

    [GEvents.EventHandler]
    void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        // Touches are ignored while the panel is closed or the parental control window is open.
        if (!IsOpened || (Singleton<ParentalControl2>.Exists && Singleton<ParentalControl2>.Instance.IsOpened))
        {
            return;
        }

        // Touch rays are cast from the camera that renders the "Gui 2D" layer.
        var uicamera = UICamera.FindCameraForLayer(LayerMask.NameToLayer("Gui 2D"));
        if (uicamera == null)
        {
            Debug.LogWarning("Can't find camera for Gui 2D layer");
            return;
        }
        Camera workCamera = uicamera.camera;
        Ray uiRay = workCamera.ScreenPointToRay(ev.Position);
        var hits = Physics.RaycastAll(uiRay);

        // The panel closes unless one of all the hits along the ray is the Background collider.
        bool close = true;
        foreach (var raycastHit in hits)
        {
            if (raycastHit.collider.gameObject == Background)
            {
                close = false;
                break;
            }
        }

        if (close)
        {
            Close();
        }
    }
}
