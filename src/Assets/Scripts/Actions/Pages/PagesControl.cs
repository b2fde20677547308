/*
 * Builds a row of page-navigation buttons under this object when it wakes. The row holds a
 * previous arrow, one button per page from 0 to GameInfo.PagesCount inclusive, and a next arrow
 * unless the current page is the last. Each button is a prefab instance given a PageSwitcher with
 * its target scene index. Optional per-page CustomSettings replace the number label with a texture
 * or an atlas sprite. The buttons are then laid out left to right, centred on x = 0, using each
 * exSprite's width plus Space. The code also raises stored game progress to the current page and,
 * on a PageAppear in a menu scene, shakes the next arrow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (AutoSubscriber))]
public class PagesControl : Singleton<PagesControl>
{
    /// <summary>
    /// Per-page icon override. The first enabled entry whose PageIndex matches a page is used, and
    /// UseAtals chooses between the two textures and the two atlas element names.
    /// </summary>
    [Serializable]
    public class PageCustomSettings
    {
        public int PageIndex;
        public Texture TextureDefaultIcon = null;
        public Texture TextureActiveIcon = null;
        public bool Enabled = true;
        public bool UseAtals = true;
        public string DefaultIconElement = string.Empty;
        public string ActiveIconElement = string.Empty;
    }

    /// <summary>
    /// When false, a page whose settings name both atlas elements still shows its number as text
    /// instead of the atlas sprite.
    /// </summary>
    public bool UseCustomIconsFromAtals = true;
    public GameObject ButtonPrevPagePrefab;
    public GameObject ButtonNextPagePrefab;
    public GameObject ButtonDefaultPagePrefab;
    public GameObject ButtonActivePagePrefab;
    public Material PageIconMaterial;
    public exAtlas PageIconDefaultAtlas;
    /// <summary>
    /// Horizontal gap, in local units, between the edges of neighbouring buttons.
    /// </summary>
    public float Space = 25;
    public List<PageCustomSettings> CustomSettings = new List<PageCustomSettings>();
    public GameObject PageLockMarker;


    private static PagesControl m_instance = null;
    /// <summary>
    /// Kept so OnPageAppear can animate the next arrow; it stays null on the last page, where no
    /// arrow is created.
    /// </summary>
    private GameObject m_nextPageArrowObject = null;


	protected override void OnAwake ()
	{
	    m_instance = this;
        InitializeButtons();
	}

    public static PagesControl I
    {
        get { return m_instance; }
    }

    public void InitializeButtons()
    {
        var buttonObjects = new List<GameObject>();

        // Each button made here is parented to this object, given a PageSwitcher and a
        // DefaultMouseInteraction, and appended to buttonObjects, so creation order is the
        // left-to-right layout order.
        Func<GameObject, int, GameObject> createButton = (prefab, sceneIndex) =>
        {
            var btnObj = (GameObject) Instantiate(prefab);
            btnObj.transform.parent = transform;
            var pageSwitcher = btnObj.GetOrAddComponent<PageSwitcher>();
            btnObj.GetOrAddComponent<DefaultMouseInteraction>();
            pageSwitcher.SetSceneIndex(sceneIndex);
            buttonObjects.Add(btnObj);
            return btnObj;
        };

        // A negative SceneIndex falls back to the loaded level index.
        var currentPageIndex = Page.I.SceneIndex >= 0 ? Page.I.SceneIndex : Application.loadedLevel;

        // Prev button
        var prevNavButton = createButton(ButtonPrevPagePrefab, currentPageIndex - 1);
        // On page 0 the prev button is still created and takes up layout space, but it targets -1
        // and has SetInactive called on it.
        if (currentPageIndex == 0)
        {
            prevNavButton.SafeAccessComponent<PageSwitcher>(c => c.SetInactive());
        }

        // Progress only moves forward: visiting page 3 with stored progress 1 stores 3, while
        // visiting a lower page leaves the stored value unchanged.
        if (GameInfo.GetGameProgress() < currentPageIndex)
        {
            GameInfo.SetGameProgress(currentPageIndex);
        }

        // Pages buttons
        for (var page = 0; page < GameInfo.PagesCount + 1; page++)
        {
            #region custom settings predicate

            // Find returns the first matching enabled entry or null. With PagesCount 5 the loop
            // makes six buttons, for pages 0 to 5.
            Predicate<PageCustomSettings> predicateSettings =
                s => s.PageIndex == page && s.Enabled;
            var pageSettings = CustomSettings.Find(predicateSettings);

            #endregion
            // The current page uses the active prefab and, when custom settings apply, the active
            // texture or atlas element.
            var isActiveIcon = page == currentPageIndex;
            var btnPrefab = isActiveIcon ? ButtonActivePagePrefab : ButtonDefaultPagePrefab;

            var btnObj = createButton(btnPrefab, page);
            #region set button name

            btnObj.name = string.Format("Button Page {0}", page);

            #endregion
            #region set custom icons if needed

            btnObj.SafeAccessComponent<PageSwitcher>(c =>
            {
                // Without settings the button simply shows its page number.
                if (pageSettings == null)
                {
                    c.SetText(page.ToString());
                    return;
                }

                if (!pageSettings.UseAtals)
                {
                    c.SetCustomIcon(PageIconMaterial, isActiveIcon ? pageSettings.TextureActiveIcon : pageSettings.TextureDefaultIcon);
                    return;
                }

                // Atlas icons need the atlas and both element names. If any is missing, the
                // callback sets neither text nor sprite, leaving the prefab's own look.
                if (PageIconDefaultAtlas != null
                    && !string.IsNullOrEmpty(pageSettings.ActiveIconElement)
                    && !string.IsNullOrEmpty(pageSettings.DefaultIconElement))
                {
                    if (UseCustomIconsFromAtals)
                    {
                        var order = PageIconDefaultAtlas.GetIndexByName(isActiveIcon
                            ? pageSettings.ActiveIconElement
                            : pageSettings.DefaultIconElement);
                        c.ReplaceSprite(PageIconDefaultAtlas, order);
                    }
                    else
                    {
                        c.SetText(page.ToString());
                    }
                }
            });

            #endregion
        }

        // Next page arrow
        if (currentPageIndex < GameInfo.PagesCount)
        {
            // GetComponent can be used directly because createButton has just ensured a
            // PageSwitcher exists.
            m_nextPageArrowObject = createButton(ButtonNextPagePrefab, currentPageIndex + 1);
            m_nextPageArrowObject.GetComponent<PageSwitcher>().DontUseLockMarker();
        }

        // Fit buttons to screen
        #region Calculate whole size

        float totalSize = 0;

        // Total width is the sum of all button widths plus Space between each pair. For example,
        // three buttons of width 40 with Space 25 give 195 after the loop and 170 after the
        // subtraction.
        foreach (var btnObj in buttonObjects)
        {
            var half = btnObj.GetComponent<exSprite>().width/2f;
            totalSize += (half*2) + Space;
        }
        totalSize -= Space;

        #endregion
        #region Align items

        // Starting at the left edge centres the row. Each step advances by the previous half width
        // plus the current half width to reach this button's centre, then adds Space. With the
        // example above, the centres land at -65, 0 and 65.
        var currentX = -totalSize/2f;
        var currentY = 0f;
        var currentZ = 0f;

        var prevHalfSize = 0f;
        for (var i = 0; i < buttonObjects.Count; i++)
        {
            var btnObj = buttonObjects[i];
            var curHalfSize = btnObj.GetComponent<exSprite>().width/2f;
            currentX += prevHalfSize + curHalfSize;
            btnObj.transform.localPosition = new Vector3(currentX, currentY, currentZ);
            currentX += Space;
            prevHalfSize = curHalfSize;
        }

        #endregion
    }

    [GEvents.EventHandler]
    void OnPageAppear(Page.PageAppear ev)
    {
        // Only menu scenes animate the arrow, and there is no arrow when the current page is the
        // last one.
        if (!Page.I.IsMenuScene)
        {
            return;
        }

        if (m_nextPageArrowObject == null)
        {
            return;
        }

        // Punches the arrow's rotation around the z axis by up to 90 degrees over 4 seconds.
        iTween.PunchRotation(m_nextPageArrowObject, Vector3.forward*90f, 4f);
    }
}
