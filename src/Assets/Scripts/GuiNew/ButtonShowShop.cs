/*
 * Shop button that is destroyed unless the game is free-to-play, and stays active until the game
 * is unlocked. A touch disables it, waits 0.1 s and, if purchases are supported, asks for the
 * unlock product. The shop opens only when a product comes back; otherwise a no-products notice is
 * shown. GameUnlocked fades the button out.
 */
using System.Collections;
using ND.Network;
using Tornevio.Purchase;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class ButtonShowShop : ActiveInactiveButton
{
    void Awake()
    {
        if (Singleton<GameInfo>.Instance.PurchaseMode != GameInfo.PurchaseModeType.FreeToPlay)
            Destroy(gameObject);
    }

    protected override bool IsActive
    {
        get { return !Singleton<GameInfo>.Instance.GameIsUnlocked; }
    }

    private IEnumerator TryToShowShop_Routine()
    {
        ForceEnabled(false);
        yield return new WaitForSeconds(0.1f);
        var showShop = false;
        if (PurchaseManager.Instance.PurchaseSupported)
            yield return Singleton<GameInfo>.Instance.GetUnlockProductDescription(product => showShop = product != null);
        ForceEnabled(true);

        if (showShop)
            PanelShop.Instance.Show();
        else
            UserNotifications.Instance.ShowSimpleNotification(TextMessages.Texts.NoAvailableProducts, 
                                                              TextMessages.Texts.NoStoreConnection, 
                                                              TextMessages.Texts.Ok);
    }

    private void Touched()
    {
        StartCoroutine(TryToShowShop_Routine());
    }

    [GEvents.EventHandler]  
    private void HandleUnlocked(GameInfo.GameUnlocked ev)
    {
        SetButtonEnabled(false);
    }
}
