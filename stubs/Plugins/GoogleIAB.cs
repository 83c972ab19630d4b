// Stands in for Prime31's Google IAB plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo).
// Billing is supported, the inventory is empty and nothing is paid: every purchase and consume fails.
// Each answer is an event on a later frame, as the store's are.
#pragma warning disable 67 // events never sent here: only tests raise the success ones (by reflection)
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }
	public string productId;
	public GooglePurchaseState purchaseState;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void Init() => Host.Later(() => billingSupportedEvent?.Invoke());
	internal static void Inventory() =>
		Host.Later(() => queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
	internal static void PurchaseFailed(string sku) =>
		Host.Later(() => purchaseFailedEvent?.Invoke(sku + ": not paid"));
	internal static void ConsumeFailed(string sku) =>
		Host.Later(() => consumePurchaseFailedEvent?.Invoke(sku + ": not owned"));
}

public static class GoogleIAB
{
	public static void init(string publicKey) => GoogleIABManager.Init();
	public static void setAutoVerifySignatures(bool shouldVerify) { } // nothing is verified here
	public static void queryInventory(string[] skus) => GoogleIABManager.Inventory();
	public static void purchaseProduct(string sku) => GoogleIABManager.PurchaseFailed(sku);
	public static void consumeProduct(string sku) => GoogleIABManager.ConsumeFailed(sku);
}
