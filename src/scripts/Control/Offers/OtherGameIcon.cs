/*
 * One tile in the other-games list. SetGameData fills it from a GameEntry and must run before a
 * tap, since OnTap reads the stored entry. A tap forwards the title, URL and store id to
 * OtherGameIcon2.ProcessIconClick unless the game's status is Soon.
 */
using UnityEngine;

public class OtherGameIcon : MonoBehaviour
{
    public GameObject Icon;
    public GameObject StatusMarker;
    public GameObject Text;

    public string AppUrl;
    public string StoreId;

    public int Index;

    public void SetIconTexture(Texture icon)
    {
        Icon.renderer.material.mainTexture = icon;
    }

    OtherGamesDataProvider2.GameEntry m_data;

    public void SetGameData(OtherGamesDataProvider2.GameEntry entryData, Texture defaultTexture)
    {
        StoreId = entryData.StoreId;
        AppUrl = entryData.Url;
        m_data = entryData;

        // Falls back to defaultTexture when the entry has no texture of its own.
        var texture = (entryData.Texture == null) ? defaultTexture : entryData.Texture;
        SetIconTexture(texture);
        // The icon is scaled to the texture's pixel size; a 128x96 texture gives a scale of (128,
        // 96, 1).
        Icon.transform.localScale = new Vector3(texture.width, texture.height, 1f);

        var markerEntry = Singleton<OtherGamesSceneMaker>.Instance.StatusMarkers.Find((nt) => nt.Status == entryData.Status);
        // The status marker is hidden when the scene maker has no marker for this status or that
        // marker has no texture.
        if (markerEntry == null || markerEntry.Texture == null)
            StatusMarker.SetActive(false);
        else
        {
            StatusMarker.SetActive(true);
            StatusMarker.renderer.material.mainTexture = markerEntry.Texture;
        }
            
        exSpriteFont spriteText = Text.GetComponent<exSpriteFont>();
        spriteText.text = entryData.Title;
        // Puts the title on the icon's bottom edge, half the texture height below centre; 96
        // pixels gives y = -48.
        Text.transform.localPosition = new Vector3(0, -texture.height / 2f, 0);

        Utils.SetupDefaultCollider(gameObject);
    }

    private void OnTap()
    {
        if (m_data.Status == OtherGamesDataProvider2.GameStatus.Soon)
            return;

        OtherGameIcon2.ProcessIconClick(m_data.Title, AppUrl, StoreId);
    }
}
