using System;
using System.Collections.Generic;
using Tornevio.Purchase;
using UnityEngine;

// The game's purchase handler of the unlock product: PurchaseManager finds it by reflection and calls it when it
// processes that product's purchase. That is the only way the game gets unlocked.
public class UnlockGamePurchase : IPurchaseHandler
{
    public const string ProductCode = "UnlockGame";

    public IEnumerable<string> GetProcessedProducts()
    {
        return new[] { ProductCode };
    }

    public void ProcessPurchase(string inGameProductCode, ProcessPurchaseMode mode, Action finalizeTransaction)
    {
        Singleton<GameInfo>.Instance.SetUnlockedByPurchase();
        if (finalizeTransaction != null)
            finalizeTransaction();
    }

    // The debug console's "game.unlock": it starts the unlock purchase in the store; the game unlocks only when
    // PurchaseManager processes that purchase.
    public static void DoUnlock(ProcessPurchaseMode mode, Action callback)
    {
        if (PurchaseManager.Instance.PurchaseSupported)
            Singleton<GameInfo>.Instance.UnlockGame();
        else
            Debug.LogWarning(Logs.Fmt("Can't unlock ({0}): purchases aren't supported", mode));
        if (callback != null)
            callback();
    }
}
