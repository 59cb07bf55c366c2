// Stands in for the Android Native plug-in's Google Play billing: no store; setup succeeds, the added
// products are listed, and every purchase answers unpaid unless a test sets TestPurchasesSucceed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidInAppPurchaseManager
{
    private const int RESPONSE_OK = 0;
    private const int RESPONSE_ERROR = 6;
    private const int RESPONSE_ITEM_NOT_OWNED = 8;
    private const float STORE_TIME = 0.1f;
    /// <summary>
    /// In this stub every product gets this one fixed price, with its SKU as title; Google Play
    /// reports each product's own listed price and title.
    /// </summary>
    private const string PRICE = "$0.99";

    public static Action<BillingResult> ActionProductPurchased;
    public static Action<BillingResult> ActionProductConsumed;
    public static Action<BillingResult> ActionRetrieveProducsFinished;
    public static Action<BillingResult> ActionBillingSetupFinished;

    private static AndroidInAppPurchaseManager s_instance;

    // Set only by a test's own call: purchases then succeed instead of answering unpaid.
    public bool TestPurchasesSucceed;

    private readonly List<string> m_skus = new List<string>();
    private readonly AndroidInventory m_inventory = new AndroidInventory();

    public static AndroidInAppPurchaseManager instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new AndroidInAppPurchaseManager();
            }
            return s_instance;
        }
    }

    public AndroidInventory inventory
    {
        get { return m_inventory; }
    }

    public void addProduct(string SKU)
    {
        if (!m_skus.Contains(SKU))
        {
            m_skus.Add(SKU);
        }
    }

    public void loadStore()
    {
        // Setup always succeeds after a tenth of a second here, with no connection to Google Play.
        LeanTween.delayedCall(STORE_TIME, () => Raise(ActionBillingSetupFinished, new BillingResult(RESPONSE_OK, null)));
    }

    public void retrieveProducDetails()
    {
        LeanTween.delayedCall(STORE_TIME, () =>
        {
            m_inventory.products.Clear();
            for (int i = 0; i < m_skus.Count; i++)
            {
                GoogleProductTemplate product = new GoogleProductTemplate();
                product.SKU = m_skus[i];
                product.title = m_skus[i];
                product.price = PRICE;
                m_inventory.products.Add(product);
            }
            Raise(ActionRetrieveProducsFinished, new BillingResult(RESPONSE_OK, null));
        });
    }

    public void purchase(string SKU)
    {
        bool paid = TestPurchasesSucceed;
        LeanTween.delayedCall(STORE_TIME, () =>
        {
            if (paid)
            {
                m_inventory.m_owned.Add(SKU);
            }
            Raise(ActionProductPurchased, new BillingResult(paid ? RESPONSE_OK : RESPONSE_ERROR, SKU));
        });
    }

    public void consume(string SKU)
    {
        LeanTween.delayedCall(STORE_TIME, () =>
        {
            bool owned = m_inventory.m_owned.Remove(SKU);
            Raise(ActionProductConsumed, new BillingResult(owned ? RESPONSE_OK : RESPONSE_ITEM_NOT_OWNED, SKU));
        });
    }

    private static void Raise(Action<BillingResult> action, BillingResult result)
    {
        if (action != null)
        {
            action(result);
        }
    }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();

    internal readonly HashSet<string> m_owned = new HashSet<string>();

    public GoogleProductTemplate GetProductDetails(string SKU)
    {
        return products.Find(p => p.SKU == SKU);
    }

    public bool IsProductPurchased(string SKU)
    {
        return m_owned.Contains(SKU);
    }
}

public class BillingResult
{
    public bool isSuccess;
    public int response;
    public GooglePurchaseTemplate purchase;

    internal BillingResult(int response, string SKU)
    {
        this.response = response;
        isSuccess = response == 0;
        purchase = new GooglePurchaseTemplate();
        purchase.SKU = SKU ?? string.Empty;
    }
}

public class GooglePurchaseTemplate
{
    public string SKU = string.Empty;
    public string packageName = string.Empty;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string price;
}
