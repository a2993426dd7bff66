// Stand-in for the in-app purchase plugin: a billing service that answers unpaid. Payments are
// unavailable; product data requests, purchases and restores are answered as failed, at once, by message
// to the callback object. Only a test's own RecordPurchaseForTest call adds a saved transaction.
using System.Collections.Generic;
using UnityEngine;

public static class IAPCombo {
	internal static string[] productIds = new string[0];
	static readonly List<string> savedTransactions = new List<string>();

	/// <summary>Notes the product ids; there is no store to connect to.</summary>
	public static void init(string[] productIdentifiers) {
		productIds = productIdentifiers;
	}

	public static bool canMakePayments() {
		return false;
	}

	/// <summary>The product ids of the saved (completed) transactions; empty unless a test recorded one.</summary>
	public static string[] getAllSavedTransactions() {
		return savedTransactions.ToArray();
	}

	public static void requestProductData(string productId) {
		IAPComboEventListener.Send("ProductDataFailed", IAPComboEventListener.BillingNotSupportedError);
	}

	public static void purchaseProduct(string productId) {
		IAPComboEventListener.Send("PurchaseFailed", IAPComboEventListener.BillingNotSupportedError);
	}

	public static void restoreCompletedTransactions() {
		IAPComboEventListener.Send("RestorePurchasesFailed", IAPComboEventListener.BillingNotSupportedError);
	}

	/// <summary>For tests only: records a completed purchase of the product as a saved transaction.</summary>
	public static void RecordPurchaseForTest(string productId) {
		savedTransactions.Add(productId);
	}
}

public static class IAPComboEventListener {
	public const string BillingNotSupportedError = "Billing is not supported on this device.";

	static GameObject callback;

	/// <summary>The object whose scripts receive the billing answers by message.</summary>
	public static void SetCallback(GameObject callbackObject) {
		callback = callbackObject;
	}

	internal static void Send(string methodName, object value) {
		if (callback != null)
			callback.SendMessage(methodName, value);
	}
}

public class IAPComboProduct {
	public IAPComboProduct(string productId, string price) {
		this.productId = productId;
		this.price = price;
	}

	public string productId { get; private set; }
	public string price { get; private set; }
}
