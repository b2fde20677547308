/*
 * One tile in the other-games panel. SetGameData copies an entry's ids, URL, title and status,
 * shows its texture or the given default, and picks a StatusMarker by status to tint the icon and
 * show a status sprite. SetIconTexture swaps in the icon later, once it has loaded. A click on a
 * Soon game is ignored. Any other click goes through the parental-control check and, if it passes,
 * logs a statistics event and opens the URL.
 */
using UnityEngine;
using System.Collections.Generic;
using Tornevio;

public class OtherGameIcon2 : MonoBehaviour
{
    [System.Serializable]
     public class StatusMarker
    {
        public OtherGamesDataProvider2.GameStatus Status;
        public string SpriteName;
        public Color IconColor = Color.white;
    }
    
    public UISprite SpriteStatus;
    public UILabel LabelText;
    public UITexture TextureIcon;
    public List<StatusMarker> StatusMarkers;

    public string Uid;
    public string AppUrl;
    public string Title;
    public string StoreId;
    
    private OtherGamesDataProvider2.GameStatus m_status;
    
    private static bool ForceOpenInBrowser
    {
        get
        {
            if (!SystemInfo.deviceModel.ToLower().StartsWith("ipad")
                || SysInfoHelper.OSName != "iPhone OS")
                return false;

            var ver = SysInfoHelper.OSVersion;
            // Example: an iPad reporting iPhone OS whose first version component is 6 gives true;
            // an empty version gives false.
            return ver.Length > 0 && ver[0] == 6;
        }
    }

    public static void ProcessIconClick(string title, string url, string storeId)
    {
        Singleton<GameInfo>.Instance.ProcessParentalControl(isOk => 
        {
            if (isOk)
            {
                Singleton<StatManager>.Instance.OtherGameTapEvent(title);
                Application.OpenURL(url);
            }
        
        });
    }
    
    void OnClick()
    {
        if (m_status == OtherGamesDataProvider2.GameStatus.Soon)
            return;

        ProcessIconClick(Title, AppUrl, StoreId);
    }
    
    public void SetGameData(OtherGamesDataProvider2.GameEntry entryData, Texture defaultTexture)
    {
        Uid = entryData.Uid;
        StoreId = entryData.StoreId;
        AppUrl = entryData.Url;
        Title = entryData.Title;
        m_status = entryData.Status;
        
        TextureIcon.mainTexture = entryData.Texture == null ? defaultTexture : entryData.Texture;

        LabelText.text = Title;

        // The first marker with a matching status wins; with none, the icon is untinted and the
        // status sprite is hidden.
        var statusMarker = StatusMarkers.Find(mm => mm.Status == entryData.Status);
        if (statusMarker == null)
        {
            TextureIcon.color = Color.white;
            SpriteStatus.gameObject.SetActive(false);
        }
        else
        {
            TextureIcon.color = statusMarker.IconColor;
            SpriteStatus.gameObject.SetActive(true);
            SpriteStatus.spriteName = statusMarker.SpriteName;
        }
    }
    
    public void SetIconTexture(Texture iconTexture)
    {
        TextureIcon.mainTexture = iconTexture;
    }
}
