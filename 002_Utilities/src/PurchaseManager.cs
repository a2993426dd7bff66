/*
 * Tracks which in-app products the player owns and relays store events to one registered
 * GameObject. Ownership lives in a case-insensitive dictionary used as a set. Start seeds it with
 * ITEMPACK1, hands this object to IAPComboEventListener, initializes IAPCombo and loads saved
 * transactions. Purchases, restores and refunds update the set, while CheckForValuePack and
 * RemoveValuePack keep bundled items in step with their bundle. In the editor, request, purchase
 * and restore calls skip the store and call the matching success handler directly, so UI flows run
 * without a device.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("In App Purchase/PurchaseManager")]
public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Receives forwarded store results via SendMessage; it is null until SetCallback, and every
    /// forwarding method checks it first, so with none set the results are dropped without error.
    /// </summary>
    GameObject itemCallback = null;

    /// <summary>
    /// Keys are owned product IDs matched ignoring case; values are always string.Empty and unused.
    /// Entries are added by Start, RefreshPurchases, PurchaseSuccess and CheckForValuePack, and
    /// removed only through PurchaseRefund.
    /// </summary>
    Dictionary<string, string> purchasedItems = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    protected void Start()
    {
        // ITEMPACK1 counts as owned from the start, which sets the baseline count at one that
        // ShowAds relies on.
        purchasedItems.Add(ProductId.ITEMPACK1, string.Empty);
        // The listener is set before IAPCombo.init is called, and saved transactions are read only
        // after init.
        IAPComboEventListener.SetCallback(gameObject);
        IAPCombo.init(ProductId.INITPARAMS);
        RefreshPurchases();

        // Passing the component keeps its whole GameObject alive, so the ownership set and
        // callback survive scene loads.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Adds every product in the saved transaction list and expands bundles via CheckForValuePack.
    /// It only adds: a product missing from the saved list stays owned if it is already recorded.
    /// Called from Start and after a successful restore.
    /// </summary>
    public void RefreshPurchases()
    {
        string[] transactions = IAPCombo.getAllSavedTransactions();
        foreach (string productId in transactions)
        {
            purchasedItems[productId] = string.Empty;
            CheckForValuePack(productId);
        }
    }

    public void SetCallback(GameObject itemGui)
    {
        itemCallback = itemGui;
    }

    /// <summary>
    /// True for ITEMPACK1 from Start onward and for any product granted directly or through a
    /// bundle; matching ignores case.
    /// </summary>
    public bool IsPurchased(string productId)
    {
        return purchasedItems.ContainsKey(productId);
    }


    // Checks if an item pack is available based on the value packs purchased
    public bool IsPackAvailable(string valuePackId)
    {
        // valuePackId must not be null, since Equals is called on it. Each value-pack branch
        // offers the pack only if neither it nor any of its three item packs is owned; for
        // example, once ITEMPACK3 is owned, VALUEPACK1 returns false even though it was never
        // bought.
        if (valuePackId.Equals(ProductId.VALUEPACK1, StringComparison.OrdinalIgnoreCase))
        {
            return !IsPurchased(ProductId.VALUEPACK1) && !IsPurchased(ProductId.ITEMPACK2) && !IsPurchased(ProductId.ITEMPACK3)
                && !IsPurchased(ProductId.ITEMPACK4);
        }
        else if (valuePackId.Equals(ProductId.VALUEPACK2, StringComparison.OrdinalIgnoreCase))
        {
            return !IsPurchased(ProductId.VALUEPACK2) && !IsPurchased(ProductId.ITEMPACK5) && !IsPurchased(ProductId.ITEMPACK6)
                && !IsPurchased(ProductId.ITEMPACK7);
        }
        else if (valuePackId.Equals(ProductId.VALUEPACK3, StringComparison.OrdinalIgnoreCase))
        {
            return !IsPurchased(ProductId.VALUEPACK3) && !IsPurchased(ProductId.ITEMPACK8) && !IsPurchased(ProductId.ITEMPACK9)
                && !IsPurchased(ProductId.ITEMPACK10);
        }
        else if (valuePackId.Equals(ProductId.VALUEPACK4, StringComparison.OrdinalIgnoreCase))
        {
            return !IsPurchased(ProductId.VALUEPACK4) && !IsPurchased(ProductId.ITEMPACK11) && !IsPurchased(ProductId.ITEMPACK12)
                && !IsPurchased(ProductId.ITEMPACK13);
        }
        else if (valuePackId.Equals(ProductId.VALUEPACK5, StringComparison.OrdinalIgnoreCase))
        {
            return !IsPurchased(ProductId.VALUEPACK5) && !IsPurchased(ProductId.ITEMPACK14) && !IsPurchased(ProductId.ITEMPACK15)
                && !IsPurchased(ProductId.ITEMPACK16);
        }
        else if (valuePackId.Equals(ProductId.UNLOCKBOMB, StringComparison.OrdinalIgnoreCase))
        {
            // The bomb unlock is offered only while some level is still incomplete and it has not
            // been bought.
            return !GameManager.GetInstance().AreAllLevelsCompleted() && !IsPurchased(valuePackId);
        }
        else if (valuePackId.Equals(ProductId.FULLLIFETIMEACCESS, StringComparison.OrdinalIgnoreCase))
        {
            return !IsPurchased(valuePackId);
        }
        else
        {
            // Any other ID, including plain item packs, is reported available; callers check
            // IsPurchased for those.
            return true;
        }
    }

    public bool ShowAds()
    {
        // Ads show only while the set holds exactly one entry, the ITEMPACK1 seeded in Start.
        // Buying VALUEPACK2, for example, adds it plus ITEMPACK5 to ITEMPACK7 and takes the count
        // from 1 to 5, so ads stop.
        return purchasedItems.Count == 1;
    }

    public bool CanMakePayments()
    {
        return IAPCombo.canMakePayments();
    }

    public string CanMakePaymentsError()
    {
        // Returns the listener's stored billing error text instead of querying the store.
        return IAPComboEventListener.BillingNotSupportedError;
    }


    public void RequestProductData(string productId)
    {
        // In the editor a product with a fixed price string goes through ProductDataReceived
        // synchronously, so the callback gets it before this method returns.
        if (Application.isEditor)
        {
            ProductDataReceived(new IAPComboProduct(productId, "RM1.99"));
        }
        else
        {
            IAPCombo.requestProductData(productId);
        }
    }


    public void PurchaseProduct(string productId)
    {
        if (Application.isEditor)
        {
            // Editor purchases succeed at once and go through the same recording and bundle
            // expansion as real ones.
            PurchaseSuccess(productId);
        }
        else
        {
            IAPCombo.purchaseProduct(productId);
        }
    }

    public void RestorePurchases()
    {
        if (Application.isEditor)
        {
            // In the editor a restore just re-reads saved transactions via
            // RestorePurchasesSuccess.
            RestorePurchasesSuccess();
        }
        else
        {
            IAPCombo.restoreCompletedTransactions();
        }
    }


    public void ProductDataReceived(IAPComboProduct product)
    {
        // The UnityEngine.Object bool test is false for both null and destroyed objects, so a
        // destroyed callback is skipped; every forwarding method below uses the same guard.
        if (itemCallback)
        {
            itemCallback.SendMessage("ProductDataReceived", product);
        }
    }

    public void ProductDataFailed(string error)
    {
        if (itemCallback)
        {
            itemCallback.SendMessage("ProductDataFailed", error);
        }
    }

    public void ProductDataUnavailable(string id)
    {
        if (itemCallback)
        {
            itemCallback.SendMessage("ProductDataUnavailable", id);
        }
    }


    public void PurchaseFailed(string error)
    {
        if (itemCallback)
        {
            itemCallback.SendMessage("PurchaseFailed", error);
        }
    }

    /// <summary>
    /// Cancellations get their own message, separate from PurchaseFailed.
    /// </summary>
    public void PurchaseCancelled(string error)
    {
        if (itemCallback)
        {
            itemCallback.SendMessage("PurchaseCancelled", error);
        }
    }

    //Transaction complete without errors
    public void PurchaseSuccess(string productId)
    {
        // A duplicate success report for an owned product changes nothing and sends no second
        // PurchaseSuccess message; this also applies to a product already granted through a
        // bundle.
        if (!purchasedItems.ContainsKey(productId))
        {
            purchasedItems[productId] = string.Empty;
            // Bundle contents are granted before the callback is told, so IsPurchased already
            // reflects them when PurchaseSuccess arrives.
            CheckForValuePack(productId);

            if (itemCallback)
            {
                itemCallback.SendMessage("PurchaseSuccess", productId);
            }
        }
    }

    public void PurchaseRefund(string productId)
    {
        // Unknown products are ignored. A refunded bundle also takes back its item packs, whether
        // or not they were recorded separately.
        if (purchasedItems.ContainsKey(productId))
        {
            purchasedItems.Remove(productId);
            RemoveValuePack(productId);

            if (itemCallback)
            {
                // Refunds reach the callback as a PurchaseFailed message with fixed text, not as a
                // message of their own.
                itemCallback.SendMessage("PurchaseFailed", "Purchase refunded or cancelled.");
            }
        }
    }

    public void RestorePurchasesFailed(string error)
    {
        if (itemCallback)
        {
            itemCallback.SendMessage("RestorePurchasesFailed", error);
        }
    }


    //Restore complete without errors
    public void RestorePurchasesSuccess()
    {
        // Ownership is refreshed before the callback is notified, so the receiver can query
        // IsPurchased right away.
        RefreshPurchases();

        if (itemCallback)
        {
            itemCallback.SendMessage("RestorePurchasesSuccess");
        }
    }

    // Grant the associated item packs according to the value packs bought
    private void CheckForValuePack(string productId)
    {
        // Each value pack grants its three item packs. Assigning through the indexer overwrites
        // existing keys, so granting twice changes nothing.
        if (productId.Equals(ProductId.VALUEPACK1, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems[ProductId.ITEMPACK2] = string.Empty;
            purchasedItems[ProductId.ITEMPACK3] = string.Empty;
            purchasedItems[ProductId.ITEMPACK4] = string.Empty;
        }
        if (productId.Equals(ProductId.VALUEPACK2, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems[ProductId.ITEMPACK5] = string.Empty;
            purchasedItems[ProductId.ITEMPACK6] = string.Empty;
            purchasedItems[ProductId.ITEMPACK7] = string.Empty;
        }
        if (productId.Equals(ProductId.VALUEPACK3, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems[ProductId.ITEMPACK8] = string.Empty;
            purchasedItems[ProductId.ITEMPACK9] = string.Empty;
            purchasedItems[ProductId.ITEMPACK10] = string.Empty;
        }
        if (productId.Equals(ProductId.VALUEPACK4, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems[ProductId.ITEMPACK11] = string.Empty;
            purchasedItems[ProductId.ITEMPACK12] = string.Empty;
            purchasedItems[ProductId.ITEMPACK13] = string.Empty;
        }
        if (productId.Equals(ProductId.VALUEPACK5, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems[ProductId.ITEMPACK14] = string.Empty;
            purchasedItems[ProductId.ITEMPACK15] = string.Empty;
            purchasedItems[ProductId.ITEMPACK16] = string.Empty;
        }
        if (productId.Equals(ProductId.FULLLIFETIMEACCESS, StringComparison.OrdinalIgnoreCase))
        {
            // Lifetime access records all five value packs, their fifteen item packs and
            // UNLOCKBOMB directly, because granted value packs are not passed back through this
            // method.
            purchasedItems[ProductId.VALUEPACK1] = string.Empty;
            purchasedItems[ProductId.ITEMPACK2] = string.Empty;
            purchasedItems[ProductId.ITEMPACK3] = string.Empty;
            purchasedItems[ProductId.ITEMPACK4] = string.Empty;

            purchasedItems[ProductId.VALUEPACK2] = string.Empty;
            purchasedItems[ProductId.ITEMPACK5] = string.Empty;
            purchasedItems[ProductId.ITEMPACK6] = string.Empty;
            purchasedItems[ProductId.ITEMPACK7] = string.Empty;

            purchasedItems[ProductId.VALUEPACK3] = string.Empty;
            purchasedItems[ProductId.ITEMPACK8] = string.Empty;
            purchasedItems[ProductId.ITEMPACK9] = string.Empty;
            purchasedItems[ProductId.ITEMPACK10] = string.Empty;

            purchasedItems[ProductId.VALUEPACK4] = string.Empty;
            purchasedItems[ProductId.ITEMPACK11] = string.Empty;
            purchasedItems[ProductId.ITEMPACK12] = string.Empty;
            purchasedItems[ProductId.ITEMPACK13] = string.Empty;

            purchasedItems[ProductId.VALUEPACK5] = string.Empty;
            purchasedItems[ProductId.ITEMPACK14] = string.Empty;
            purchasedItems[ProductId.ITEMPACK15] = string.Empty;
            purchasedItems[ProductId.ITEMPACK16] = string.Empty;

            purchasedItems[ProductId.UNLOCKBOMB] = string.Empty;
        }
    }

    // Removes the value pack from the dictionary
    private void RemoveValuePack(string productId)
    {
        // Removes exactly the keys CheckForValuePack adds for the same ID; Dictionary.Remove on a
        // missing key does nothing. ITEMPACK1 is never removed here, so the ShowAds baseline
        // remains.
        if (productId.Equals(ProductId.VALUEPACK1, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems.Remove(ProductId.ITEMPACK2);
            purchasedItems.Remove(ProductId.ITEMPACK3);
            purchasedItems.Remove(ProductId.ITEMPACK4);
        }
        if (productId.Equals(ProductId.VALUEPACK2, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems.Remove(ProductId.ITEMPACK5);
            purchasedItems.Remove(ProductId.ITEMPACK6);
            purchasedItems.Remove(ProductId.ITEMPACK7);
        }
        if (productId.Equals(ProductId.VALUEPACK3, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems.Remove(ProductId.ITEMPACK8);
            purchasedItems.Remove(ProductId.ITEMPACK9);
            purchasedItems.Remove(ProductId.ITEMPACK10);
        }
        if (productId.Equals(ProductId.VALUEPACK4, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems.Remove(ProductId.ITEMPACK11);
            purchasedItems.Remove(ProductId.ITEMPACK12);
            purchasedItems.Remove(ProductId.ITEMPACK13);
        }
        if (productId.Equals(ProductId.VALUEPACK5, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems.Remove(ProductId.ITEMPACK14);
            purchasedItems.Remove(ProductId.ITEMPACK15);
            purchasedItems.Remove(ProductId.ITEMPACK16);
        }
        if (productId.Equals(ProductId.FULLLIFETIMEACCESS, StringComparison.OrdinalIgnoreCase))
        {
            purchasedItems.Remove(ProductId.VALUEPACK1);
            purchasedItems.Remove(ProductId.ITEMPACK2);
            purchasedItems.Remove(ProductId.ITEMPACK3);
            purchasedItems.Remove(ProductId.ITEMPACK4);

            purchasedItems.Remove(ProductId.VALUEPACK2);
            purchasedItems.Remove(ProductId.ITEMPACK5);
            purchasedItems.Remove(ProductId.ITEMPACK6);
            purchasedItems.Remove(ProductId.ITEMPACK7);

            purchasedItems.Remove(ProductId.VALUEPACK3);
            purchasedItems.Remove(ProductId.ITEMPACK8);
            purchasedItems.Remove(ProductId.ITEMPACK9);
            purchasedItems.Remove(ProductId.ITEMPACK10);

            purchasedItems.Remove(ProductId.VALUEPACK4);
            purchasedItems.Remove(ProductId.ITEMPACK11);
            purchasedItems.Remove(ProductId.ITEMPACK12);
            purchasedItems.Remove(ProductId.ITEMPACK13);

            purchasedItems.Remove(ProductId.VALUEPACK5);
            purchasedItems.Remove(ProductId.ITEMPACK14);
            purchasedItems.Remove(ProductId.ITEMPACK15);
            purchasedItems.Remove(ProductId.ITEMPACK16);

            purchasedItems.Remove(ProductId.UNLOCKBOMB);
        }
    }
}
