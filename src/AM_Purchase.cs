/*
 * Wraps two in-app billing backends behind static calls: Google billing when a public key is set,
 * Amazon otherwise. Init subscribes to the chosen backend's events, keeps one pending init
 * callback and reports the outcome once through it. BuyItem keeps one pending purchase callback,
 * which the backend event handlers call with success and the item's index, then clear. Items are
 * identified by their position in _items, so a subclass must fill _items and _publicKey before the
 * base Init runs. On Google, products at some indexes are consumed before the result is reported,
 * and the result can pass through an optional validation delegate first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// OK only means the backend request was started; the real outcome arrives later through the init
/// callback.
/// </summary>
public enum AM_INIT_ERROR
{
    OK,
    INITIALIZING,
    WAS_INIT,
    NOT_SUPPORTED
}

public enum AM_BUY_ERROR
{
    OK,
    NO_CALLBACK,
    NOT_PREVIOUS_COMPLETE,
    WASNT_INIT,
    CANT_MAKE_PAYMENTS,
    NOT_SUPPORTED
}

public class AM_Purchase
{
    /// <summary>
    /// Product id of the latest BuyItem request; the failure handlers use it to find the item index
    /// because failure events carry only an error string.
    /// </summary>
    private static string _itemId = string.Empty;

    private static bool _wasInit;

    /// <summary>
    /// Product ids; an item's position here is the number used by BuyItem, WasBought and the
    /// purchase callback's index.
    /// </summary>
    protected static string[] _items;

    /// <summary>
    /// Gets the consumed purchase object and a continuation to call with the validation verdict.
    /// </summary>
    protected static Action<object, Action<bool>> _validationPurchase;
    protected static string _publicKey;

    private static bool _initCallbackWasAdded;
    /// <summary>
    /// Non-null while an Init call is waiting for its outcome; every outcome handler invokes it
    /// once and then clears it.
    /// </summary>
    private static Action<bool> _initResultCallback;
    /// <summary>
    /// Non-null while a purchase is pending, which makes further BuyItem calls fail until a handler
    /// reports and clears it.
    /// </summary>
    private static Action<bool, int> _purchaseResultCallback;

    /// <summary>
    /// Receives a price array aligned with _items; entries stay null for products missing from the
    /// inventory reply.
    /// </summary>
    public static event Action<string[]> productPricesReceived;

    private static bool[] _wasBought;

    public static AM_INIT_ERROR Init(Action<bool> callback)
    {
        // A failed init leaves _wasInit false, so Init may be called again after failure.
        if (_wasInit)
        {
            Debug.Log("AM_Purchase: Has been initializated.");
            return AM_INIT_ERROR.WAS_INIT;
        }
        if (_initResultCallback != null)
        {
            Debug.Log("AM_Purchase: Cannot call Init until previous call has returned success or failure.");
            return AM_INIT_ERROR.INITIALIZING;
        }
        _initResultCallback += callback;
        // Needs _items to be set already; flags start false and are filled from the Google
        // inventory reply.
        _wasBought = new bool[_items.Length];

        if (!string.IsNullOrEmpty(_publicKey))
        {
            // The inventory query is subscribed and sent only after billing is confirmed, and
            // _wasInit becomes true at that point.
            GoogleIABManager.billingSupportedEvent += delegate
            {
                _wasInit = true;
                GoogleIABManager.queryInventorySucceededEvent += delegate(List<GooglePurchase> googlePurchase, List<GoogleSkuInfo> googleSkuInfo)
                {
                    for (var i = 0; i < googlePurchase.Count; ++i)
                    {
                        // FindIndex returns -1 for an owned product id that is not in _items.
                        var index = Array.FindIndex(_items, element => element == googlePurchase[i].productId);
                        if (index > 0)
                            _wasBought[index] = true;
                    }
                    var prices = new string[_items.Length];
                    foreach (var info in googleSkuInfo)
                    {
                        for (int i = 0; i < _items.Length; ++i)
                        {
                            if (_items[i] == info.productId)
                            {
                                // Swaps non-breaking spaces for ordinary spaces before the price
                                // is inspected.
                                var s = info.price.Replace("\xa0", " ");

                                // Dollar or euro prices are kept whole; any other price is reduced
                                // to its first number, so "149,00 RUB" becomes "149,00".
                                if (s.IndexOf("$") >= 0 || s.IndexOf("€") >= 0)
                                {
                                    prices[i] = s;
                                }
                                else
                                {
                                    prices[i] = new Regex(@"[0-9]+([\.,][0-9]+)?",
                                        RegexOptions.IgnoreCase).Match(s).Value;
                                }
                            }
                        }
                    }
                    if (productPricesReceived != null)
                        productPricesReceived(prices);
                    
                    if (_initResultCallback != null)
                        _initResultCallback(_wasInit);
                    _initResultCallback = null;
                };
                // Reached only after billing was confirmed, so the callback receives true even
                // though no prices event is raised.
                GoogleIABManager.queryInventoryFailedEvent += delegate
                {
                    if (_initResultCallback != null)
                        _initResultCallback(_wasInit);
                    _initResultCallback = null;
                };
                GoogleIAB.queryInventory(_items);
            };
            GoogleIABManager.billingNotSupportedEvent += delegate(string error)
            {
                _wasInit = false;
                if (_initResultCallback != null)
                    _initResultCallback(_wasInit);
                _initResultCallback = null;
            };
            // These four handlers are named methods shared by every purchase rather than per-call
            // delegates.
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

            GoogleIAB.setAutoVerifySignatures (true);
            GoogleIAB.init(_publicKey);
        }
        else
        {
            // The Amazon manager component lives on its own GameObject kept across scene loads.
            var go = new GameObject("AmazonIAPManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<AmazonIAPManager>();
            AmazonIAPManager.itemDataRequestFailedEvent += delegate
            {
                _wasInit = false;
                if (_initResultCallback != null)
                    _initResultCallback(_wasInit);
                _initResultCallback = null;
            };
            AmazonIAPManager.itemDataRequestFinishedEvent +=
                delegate(List<string> unavailableSkus, List<AmazonItem> availableItems)
                {
                    _wasInit = true;
                    if (_initResultCallback != null)
                        _initResultCallback(_wasInit);
                    _initResultCallback = null;
                };
            AmazonIAPManager.purchaseFailedEvent += delegate(string error)
            {
                // Amazon failure events carry no product id, so the index comes from the last
                // requested id.
                var index = Array.FindIndex(_items, element => element == _itemId);
                if (_purchaseResultCallback != null)
                    _purchaseResultCallback(error == "Already Entitled", index);
                _purchaseResultCallback = null;
            };
            AmazonIAPManager.purchaseSuccessfulEvent += delegate(AmazonReceipt receipt)
            {
                var index = Array.FindIndex(_items, element => element == receipt.sku);
                if (_purchaseResultCallback != null)
                    _purchaseResultCallback(true, index);
                _purchaseResultCallback = null;
            };
            AmazonIAPManager.purchaseUpdatesRequestFailedEvent += delegate {
            };
            // Receipts are only logged; none of them set _wasBought.
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += delegate(List<string> revokedSkus, List<AmazonReceipt> receipts) {
                foreach (var receipt in receipts)
                    AmazonIAP.Log(receipt.ToString());
            };
            AmazonIAPManager.onSdkAvailableEvent += delegate(bool isTestMode) {
            };
            AmazonIAPManager.onGetUserIdResponseEvent += delegate(string userId) {
            };

            AmazonIAP.initiateItemDataRequest(_items);
        }
        // Returned before the backend answers; success or failure comes later through the
        // callback.
        return AM_INIT_ERROR.OK;
    }

    /// <summary>
    /// item is an index into _items; a value outside its range throws when the id is looked up.
    /// </summary>
    public static AM_BUY_ERROR BuyItem(int item, Action<bool, int> callback)
    {
        // The checks run in order: pending purchase, missing callback, then an init that is still
        // pending and has not succeeded.
        if (_purchaseResultCallback != null)
        {
            Debug.LogError("AM_Purchase: Cannot call BuyItem until previous call has returned success or failure.");
            return AM_BUY_ERROR.NOT_PREVIOUS_COMPLETE;
        }
        if (callback == null)
        {
            Debug.LogError("AM_Purchase: No callback supplied to BuyItem.");
            return AM_BUY_ERROR.NO_CALLBACK;
        }
        if (_initResultCallback != null && !_wasInit)
        {
            Debug.LogError("AM_Purchase: Wasn't initializated.");
            return AM_BUY_ERROR.WASNT_INIT; //not init
        }
        // Stored before the request is sent so the backend handlers can find it.
        _purchaseResultCallback += callback;
        var itemId = _items[item];
        if (!string.IsNullOrEmpty(_publicKey))
        {
            GoogleIAB.purchaseProduct(itemId);
        }
        else
        {
            AmazonIAP.initiatePurchaseRequest(itemId);
        }
        _itemId = itemId;
        return AM_BUY_ERROR.OK;
    }

    /// <summary>
    /// Indexes below 7 and from 11 to 20 are consumed first and reported by the consume handlers;
    /// for example index 5 is consumed, while index 8 is reported here at once. An unknown id gives
    /// -1, which also falls in the consumed range.
    /// </summary>
    private static void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase.productId);
        var index = Array.FindIndex(_items, element => element == purchase.productId);
        if ( index < 7 || (index >= 11 && index < 21 ) )
            GoogleIAB.consumeProduct(purchase.productId);
        else
        {
            if (_purchaseResultCallback != null)
                _purchaseResultCallback(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased, index);
            _purchaseResultCallback = null;
        }
    }

    private static void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("<<<purchaseCompleteAwaitingVerificationEvent\n" + purchaseData + "\n" + signature + "\n>>>purchaseCompleteAwaitingVerificationEvent");
    }

    /// <summary>
    /// For items in the consumed ranges a failure triggers a consume of the last requested id, so
    /// the result comes from the consume handlers; other items are reported as failed with index
    /// -1.
    /// </summary>
    private static void purchaseFailedEvent(string error)
    {
        var index = Array.FindIndex(_items, element => element == _itemId);
        Debug.Log("purchaseFailedEvent: " + error);
        if (index < 7 || (index >= 11 && index < 21))
            GoogleIAB.consumeProduct(_itemId);
        else
        {
            if (_purchaseResultCallback != null)
            {
                _purchaseResultCallback(false, -1);
            }
            _purchaseResultCallback = null;
        }
    }

    /// <summary>
    /// With a validation delegate and a purchased state, the result waits for the validator's
    /// continuation, which also clears the callback, so BuyItem stays blocked until validation
    /// answers.
    /// </summary>
    private static void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase.productId);
		var index = Array.FindIndex(_items, element => element == purchase.productId);
        if (_purchaseResultCallback != null)
        {
            if (_validationPurchase != null && purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                _validationPurchase(purchase, result =>
                    {
                        _purchaseResultCallback(result, index);
                        _purchaseResultCallback = null;
                    }
                );

            }
            else
            {
                _purchaseResultCallback(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased, index);
                _purchaseResultCallback = null;
            }
        }
    }

    /// <summary>
    /// Reports failure with index -1 because the error carries no product id.
    /// </summary>
    private static void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        if (_purchaseResultCallback != null)
        {
            _purchaseResultCallback(false, -1);
        }
        _purchaseResultCallback = null;
    }

    /// <summary>
    /// Reads flags set by the Google inventory reply; it throws if called before Init has created
    /// the array.
    /// </summary>
    public static bool WasBought(APvDZ_ITEM item)
    {
        return _wasBought[(int) item];
    }
}

public class APvDZ_Purchase : AM_Purchase
{
    private static Action<bool> _restoreCallback;

    /// <summary>
    /// Turns any BuyItem error into an immediate callback(false, -1), so callers handle failure on
    /// a single path.
    /// </summary>
    public static void BuyItem(APvDZ_ITEM item, Action<bool, int> callback)
    {
        var result = AM_Purchase.BuyItem((int)item, callback);
        if (result != AM_BUY_ERROR.OK)
        {
            callback(false, -1);
        }
    }

    public static AM_BUY_ERROR Restore(Action<bool> callback)
    {
        AM_BUY_ERROR result = AM_BUY_ERROR.CANT_MAKE_PAYMENTS;
        return result;
    }

    /// <summary>
    /// Returns NOT_SUPPORTED without touching any state when the platform has no coin shop.
    /// </summary>
    public static AM_INIT_ERROR Init(Action<object, Action<bool>> validationPurchase)
    {
        if (!APvDZ_Platform.isShopCoins)
            return AM_INIT_ERROR.NOT_SUPPORTED;
        // An empty or null key selects the Amazon backend in the base Init.
        _publicKey = APvDZ_Platform.publicKey;
        // Order matters: positions must match the APvDZ_ITEM values cast to int and the consumed
        // index ranges in the Google handlers.
        _items = new[]
        {
            APvDZ_Platform.prefix + ".gorstkamonet", APvDZ_Platform.prefix + ".meshocheksmonetami",
            APvDZ_Platform.prefix + ".gorshoksmonetami", APvDZ_Platform.prefix + ".syndyksmonetami",
            APvDZ_Platform.prefix + ".gorasmonetami",
            APvDZ_Platform.prefix + ".donate3", APvDZ_Platform.prefix + ".donate5", APvDZ_Platform.prefix + ".unlock",
            APvDZ_Platform.prefix + ".secret1", APvDZ_Platform.prefix + ".secret2", APvDZ_Platform.prefix + ".secret3",
            APvDZ_Platform.prefix + ".partial", APvDZ_Platform.prefix + ".complete", APvDZ_Platform.prefix + ".group",
            APvDZ_Platform.prefix + ".pack", APvDZ_Platform.prefix + ".meshochek", APvDZ_Platform.prefix + ".gorshok",
            APvDZ_Platform.prefix + ".syndyk", APvDZ_Platform.prefix + ".stack", APvDZ_Platform.prefix + ".pile",
            APvDZ_Platform.prefix + ".crate", APvDZ_Platform.prefix + ".double"
        };
        _validationPurchase = validationPurchase;
        // The callback runs after the inventory reply on Google, so DOUBLE ownership is known when
        // doubleCoins is set.
        return Init(res =>
        {
            Debug.Log("APvDZ_Purchase Init result:" + res);
            if (WasBought(APvDZ_ITEM.DOUBLE))
            {
                Upgrade.doubleCoins = true;
            }
        });
    }

    public static bool WasUpgrade()
    {
        return WasBought(APvDZ_ITEM.UPGRADE);
    }
}
