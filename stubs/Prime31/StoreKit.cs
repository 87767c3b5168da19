// Stand-in for the Prime31 StoreKit plug-in (in-app purchases). Billing answers unpaid: a purchase
// fails unless a test approved it through StandIn.Store; only registered products have prices.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

public class StoreKitProduct
{
	public string productIdentifier;
	public string formattedPrice;
}

public class StoreKitTransaction
{
	public string productIdentifier;
	public string transactionIdentifier;
}

public static class StoreKitBinding
{
	public static bool canMakePayments() { return true; }

	public static void requestProductData(string[] productIdentifiers)
	{
		List<StoreKitProduct> found = Store.products.Where(p => productIdentifiers.Contains(p.productIdentifier)).ToList();
		Engine.Later(() => StoreKitManager.ProductList(found));
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		Store.Requested.Add(productIdentifier);
		bool approved = Store.approveNext;
		Store.approveNext = false;
		if (approved) Engine.Later(() => StoreKitManager.Succeeded(productIdentifier));
		else Engine.Later(() => StoreKitManager.Failed("Purchase not completed: payments are not taken here"));
	}

	/// <summary>Owned products come back as successful transactions, as the device restores them.</summary>
	public static void restoreCompletedTransactions()
	{
		List<string> owned = Store.owned.ToList();
		Engine.Later(() =>
		{
			if (owned.Count == 0) StoreKitManager.RestoreFailed("No purchases to restore");
			foreach (string id in owned) StoreKitManager.Succeeded(id);
		});
	}
}

public static class StoreKitManager
{
	public static event Action<List<StoreKitProduct>> productListReceivedEvent;
	public static event Action<StoreKitTransaction> purchaseSuccessfulEvent;
	public static event Action<string> purchaseFailedEvent;
#pragma warning disable 67 // the player never cancels here
	public static event Action<string> purchaseCancelledEvent;
#pragma warning restore 67
	public static event Action<string> restoreTransactionsFailedEvent;

	internal static void ProductList(List<StoreKitProduct> products) { productListReceivedEvent?.Invoke(products); }
	internal static void Succeeded(string productIdentifier) { purchaseSuccessfulEvent?.Invoke(Store.Transaction(productIdentifier)); }
	internal static void Failed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void RestoreFailed(string error) { restoreTransactionsFailedEvent?.Invoke(error); }
}

namespace StandIn
{
	/// <summary>Controls of the billing stand-in: what the store sells, and a test's own approval of a purchase.</summary>
	public static class Store
	{
		internal static readonly List<StoreKitProduct> products = new List<StoreKitProduct>();
		internal static readonly List<string> owned = new List<string>();
		internal static bool approveNext;
		static int transactions;

		/// <summary>Product ids the game asked to buy, in order.</summary>
		public static readonly List<string> Requested = new List<string>();

		static Store() { Engine.Resetting += () => { products.Clear(); owned.Clear(); Requested.Clear(); approveNext = false; transactions = 0; }; }

		public static void RegisterProduct(string productIdentifier, string formattedPrice)
		{
			products.Add(new StoreKitProduct { productIdentifier = productIdentifier, formattedPrice = formattedPrice });
		}

		/// <summary>The next purchaseProduct succeeds with a transaction, once.</summary>
		public static void ApproveNextPurchase() { approveNext = true; }

		/// <summary>restoreCompletedTransactions answers with this product as owned.</summary>
		public static void RegisterOwned(string productIdentifier) { owned.Add(productIdentifier); }

		internal static StoreKitTransaction Transaction(string productIdentifier)
		{
			return new StoreKitTransaction { productIdentifier = productIdentifier, transactionIdentifier = "local-" + ++transactions };
		}
	}
}
