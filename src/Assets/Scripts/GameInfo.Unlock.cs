using System;
using UnityEngine;
using Tornevio.Purchase;

// GameInfo's unlock: a purchase of the unlock product through PurchaseManager.
public partial class GameInfo
{
    public bool GameIsUnlocked { get; private set; }

    public string GetUnlockProductId()
    {
        return UnlockGamePurchase.ProductCode;
    }

    public Coroutine GetUnlockProductDescription(Action<Product> callback)
    {
        return PurchaseManager.Instance.GetCatalog(catalog =>
            callback(catalog != null ? catalog.FindProductByInGameCode(GetUnlockProductId()) : null));
    }

    public void UnlockGame()
    {
        PurchaseManager.Instance.PurchaseProduct(GetUnlockProductId());
    }

    public void RestoreGameUnlock()
    {
        PurchaseManager.Instance.RestoreTransactions();
    }

    // Called only by UnlockGamePurchase, when PurchaseManager processes the unlock product's purchase.
    internal void SetUnlockedByPurchase()
    {
        if (GameIsUnlocked)
            return;
        GameIsUnlocked = true;
        GEvents.ActionEvent<GameUnlocked>.Call();
    }
}
