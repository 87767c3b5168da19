using UnityEngine;
using System.Collections.Generic;

public class PurchaseManager : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad(this.gameObject);
	}

    // Check if purchases are available and can be completed
    public static bool IsAvailable() {
        return StoreKitBinding.canMakePayments();
    }

    public static void Initialize() {
        // Subscribing only once keeps repeated calls from delivering each store event several
        // times.
        if (!initialized) {
            StoreKitManager.productListReceivedEvent += RecievedProducts;      // this will fire when the request to itunes returns
            StoreKitManager.purchaseSuccessfulEvent += PurchaseSuccessful;     // this will fire when a purchase is successfully completed
            StoreKitManager.purchaseFailedEvent += PurchaseFailed;             // this will fire when a purchase fails
			StoreKitManager.purchaseCancelledEvent += PurchaseCancelled;             // this will fire when a purchase is cancelled
			StoreKitManager.restoreTransactionsFailedEvent += RestoreFailed;             // this will fire when restoring purchases fails
            FuseAPI.PurchaseVerification += PurchaseVerification;
            initialized = true;
        }
    }

	public static string GetPriceForKey(string key) {
        if (key != null && appleStoreKeyPriceMap.ContainsKey(key)) {
            StoreKitProduct product = appleStoreKeyPriceMap[key];
            return product.formattedPrice;
        }
        else {
            // Until a product list has arrived for this key, the key itself is returned in place
            // of a price.
            return key;
        }
    }

    public static void PreloadPurchaseData(string key) {
        // Keys are only queued here; PumpPurchaseManager sends them. Duplicates are queued as
        // given.
        appleStoreKeysToProcess.Add(key);
    }

    // This should be pumped once per second to process queues of data that need updating.
    public static void PumpPurchaseManager() {
        if (appleStoreKeysToProcess.Count > 0) {
            Debug.Log("PROCESS STORE INFO");
            // The whole queue goes out as one request and is then emptied.
            StoreKitBinding.requestProductData(appleStoreKeysToProcess.ToArray());
            appleStoreKeysToProcess.Clear();
        }
    }

    // Start the purchase process for a store item
    public static void BeginPurchase(string key, StoreItem storeItem) {
		if (storeItem != null) {
            // Only one pending item is tracked. A second BeginPurchase before a callback replaces
            // it, and a null item starts nothing.
            purchasingStoreItem = storeItem;
			StoreKitBinding.purchaseProduct(key, 1);
		}
	}

    public static void PurchaseVerification(bool verified, string transactionId, string originalTransactionId) {
        // The verification result is only logged; items are granted in PurchaseSuccessful
        // regardless of it.
        if (verified) {
            Debug.Log("PURCHASE VERIFIED: " + transactionId + " - " + originalTransactionId);
        }
        else {
            Debug.Log("PURCHASE INVALID: " + transactionId + " - " + originalTransactionId);
        }
    }

	public static void PurchaseSuccessful(StoreKitTransaction transaction) {
		Debug.Log("PURCHASE SUCCESSFUL: " + transaction.transactionIdentifier);

        // A null item means the transaction was not started by BeginPurchase, for example a
        // restore. Only the pro-mode key is acted on.
        if (purchasingStoreItem == null) {
            // This was a purchase from somewhere else... let's check to see what item it was
            if (transaction.productIdentifier == FuseConfig.GetString("proMode.purchaseKey", "com.zalrizo.zombiehighdive.promode")) {
                PlayerPrefs.SetInt("RemoveAdsPurchased", 1);
                string[] buttons = { "Ok" };
				EtceteraBinding.showAlertWithTitleMessageAndButtons("Restored Pro Mode", "Pro-Mode has been restored!", buttons);
            }
        } else {
            purchasingStoreItem.PurchaseSucceeded();
            purchasingStoreItem = null;
            Debug.Log("Sucessful Purchase");
        }
	}

	// Called when restoring iap transactions fails
	public static void RestoreFailed(string error) {
		string[] buttons = {"Ok"};
		EtceteraBinding.showAlertWithTitleMessageAndButtons("Restore Purchases Failed", error, buttons);
	}

	public static void PurchaseFailed(string reason) {
		if (purchasingStoreItem != null) {
			purchasingStoreItem.PurchaseFailed(reason);
		}
        // Cleared even with no pending item, so the next purchase starts clean.
        purchasingStoreItem = null;
		Debug.Log("Purchase Failed");
	}


	public static void PurchaseCancelled(string reason) {
		if (purchasingStoreItem != null) {
			purchasingStoreItem.PurchaseCancelled(reason);
		}
        purchasingStoreItem = null;
		Debug.Log("Purchase Cancelled");
	}


    // DATA RECIEVED FUNCTIONS

	public static void RecievedProducts(List<StoreKitProduct> products) {
        Debug.Log("Recieved product list");
        foreach (StoreKitProduct product in products) {
            // A later list overwrites earlier entries with the same identifier.
            appleStoreKeyPriceMap[product.productIdentifier] = product;
       }
	}

    public static void RestorePurchases() {
        StoreKitBinding.restoreCompletedTransactions();
    }

    static List<string> appleStoreKeysToProcess = new List<string>();
    static bool initialized = false;
    static Dictionary<string, StoreKitProduct> appleStoreKeyPriceMap = new Dictionary<string, StoreKitProduct>();
    static StoreItem purchasingStoreItem = null;
}
