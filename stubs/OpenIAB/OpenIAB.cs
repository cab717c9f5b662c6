// Stand-in for the OpenIAB billing plugin: it answers unpaid, unless a test lets the next purchase through.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_SKIP
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
        public bool checkInventory;
        public Dictionary<string, string> storeKeys;
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class Purchase
    {
        public Purchase(string sku)
        {
            Sku = sku;
        }

        public string Sku { get; private set; }

        public override string ToString()
        {
            return "Purchase(" + Sku + ")";
        }
    }

    public class Inventory
    {
        /// <summary>
        /// Always empty here, whereas the plugin's inventory holds the purchases the store
        /// reported.
        /// </summary>
        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>();
        }
    }

    public static class OpenIAB
    {
        static bool s_payNext;

        // What the game asked for, recorded.
        public static Options InitOptions;
        public static bool ServiceBound;
        public static readonly List<string[]> MappedSkus = new List<string[]>();

        /// <summary>
        /// Only records the options here; the plugin's init connects to the store and raises
        /// billingSupportedEvent or billingNotSupportedEvent.
        /// </summary>
        public static void init(Options options)
        {
            InitOptions = options;
            ServiceBound = true;
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            MappedSkus.Add(new string[] { sku, storeName, storeSku });
        }

        public static void unbindService()
        {
            ServiceBound = false;
        }

        // For tests only: the next purchaseProduct goes through, once.
        public static void payNextPurchase()
        {
            s_payNext = true;
        }

        /// <summary>
        /// Answers within the call here, and fails unless payNextPurchase came first; the plugin
        /// hands the purchase to the store and answers later.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (s_payNext)
            {
                s_payNext = false;
                OpenIABEventManager.RaisePurchaseSucceeded(new Purchase(sku));
            }
            else
            {
                OpenIABEventManager.RaisePurchaseFailed(-1005, "Purchase of " + sku + " not paid");
            }
        }

        /// <summary>
        /// Succeeds at once here, without asking any store.
        /// </summary>
        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
        }
    }
}

// The billing events; this stand-in raises only the purchase and consume ones.
public static class OpenIABEventManager
{
#pragma warning disable 0067
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0067
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;

    internal static void RaisePurchaseSucceeded(OnePF.Purchase purchase)
    {
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(purchase);
        }
    }

    internal static void RaisePurchaseFailed(int code, string error)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(code, error);
        }
    }

    internal static void RaiseConsumePurchaseSucceeded(OnePF.Purchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
        {
            consumePurchaseSucceededEvent(purchase);
        }
    }
}
