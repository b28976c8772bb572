/// <summary>
/// The game's in-app purchases over the platform's billing store: a purchase raises
/// PurchaseSucceeded when the store takes the payment and PurchaseFailed otherwise; a restore raises
/// PurchaseSucceeded for every product the store gives back, then RestorePurchasesSucceed.
/// </summary>
public static class InAppPurchaseController
{
    public static event OnPurchaseDelegate PurchaseSucceeded;
    public static event OnPurchaseDelegate PurchaseFailed;
    public static event OnPurchaseDelegate PurchaseCanceled;
    public static event OnPurchaseDelegate PurchaseRefunded;
    public static event System.Action RestorePurchasesSucceed;
    public static event OnRestorePurchasesFailedDelegate RestorePurchasesFailed;

    public static void PurchaseProduct(string storeProductId)
    {
        OnPurchaseDelegate handler = BillingStore.Purchase(storeProductId) ? PurchaseSucceeded : PurchaseFailed;
        if (handler != null)
        {
            handler(storeProductId);
        }
    }

    public static void RestoreTransactions()
    {
        foreach (string storeProductId in BillingStore.RestorePurchases())
        {
            if (PurchaseSucceeded != null)
            {
                PurchaseSucceeded(storeProductId);
            }
        }
        if (RestorePurchasesSucceed != null)
        {
            RestorePurchasesSucceed();
        }
    }
}
