// Stands in for the Amazon IAP plugin (AmazonIAP, AmazonIAPManager, AmazonItem, AmazonReceipt).
// Every sku is available and nothing is paid: every purchase fails. Answers come on a later frame.
#pragma warning disable 67 // events never sent here: only tests raise the success ones (by reflection)
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AmazonItem
{
	public string sku;
}

public class AmazonReceipt
{
	public string sku;
	public override string ToString() => "AmazonReceipt: " + sku;
}

public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	internal static void ItemData(string[] skus)
	{
		var items = skus.Select(s => new AmazonItem { sku = s }).ToList();
		Host.Later(() => itemDataRequestFinishedEvent?.Invoke(new List<string>(), items));
	}

	internal static void PurchaseFailed() => Host.Later(() => purchaseFailedEvent?.Invoke("Purchase failed"));
}

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] skus) => AmazonIAPManager.ItemData(skus);
	/// <summary>
	/// The sku is ignored and every purchase fails a frame later; the real plugin starts the Amazon
	/// store's purchase flow for that sku.
	/// </summary>
	public static void initiatePurchaseRequest(string sku) => AmazonIAPManager.PurchaseFailed();
	public static void Log(string message) => Debug.Log("AmazonIAP: " + message);
}
