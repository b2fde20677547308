using UnityEngine;

// Ads: the game shows its own "other games" panel as the advert; this only notes that one was shown.
public static class AdDisplayController
{
    public static void NotifyAdvertShowed()
    {
        Debug.Log("Advert showed");
    }
}
