/*
 * Test store for PC. Load marks it READY at once. BuyItem and RestorePurchases start a random 2-5
 * s timer, and UpdateStore counts it down to complete the request. Prices and titles are fixed
 * strings.
 */
using System;
using UnityEngine;

public class StoreManagerPC : StoreManager
{
    #region constants
    /// <summary>
    /// With the chance at zero, every timed purchase completes as Purchased.
    /// </summary>
    private const float m_chanceOfFail = 0.0f;
    #endregion

    #region members
    private float m_debugStoreTimer = 0;
    private string m_debugItemBuying = null;
    #endregion

    public override string GetProductPriceById(string productId) {
        return "0.99p";
    }

    public override string GetProductTitleById(string productId) {
        return "productTitle";
    }

    #region public methods
    public override void Init(StoreSettings products) {
        base.Init(products);
        if (m_state == StoreState.NONE) {
            Debug.Log("StoreManagerPC Inited");
            Load();
        }
    }

	protected override void Load () {
        m_state = StoreState.READY;
	}

	/// <summary>
	/// A second purchase before the timer ends replaces the pending item and restarts the timer, so
	/// only the latest item completes.
	/// </summary>
	public override void BuyItem(string productId)
    {
        Debug.Log("StoreManagerPC Buying " + productId);
        m_debugItemBuying = productId;
        m_debugStoreTimer = UnityEngine.Random.Range(2f, 5f);
        m_waitingForStore = true;
    }

    internal override void RestorePurchases()
    {
        Debug.Log("StoreManager.RestorePurchases ");
        // A null item marks the pending request as a restore in UpdateStore.
        m_debugItemBuying = null;
        m_debugStoreTimer = UnityEngine.Random.Range(2f, 5f);
        m_waitingForStore = true;
    }

    /// <summary>
    /// It does not call the base retry; Init has already set READY.
    /// </summary>
    public override void UpdateStore()
    {
        if (m_debugStoreTimer > 0)
        {
            m_debugStoreTimer -= Time.deltaTime;
            if (m_debugStoreTimer <= 0)
            {
                if (m_debugItemBuying != null)
                {
                    if (UnityEngine.Random.Range(0f, 1f) < m_chanceOfFail)
                    {
                        ProductBuyComplete(IAPState.Failed, m_debugItemBuying);
                    }
                    else
                    {
                        ProductBuyComplete(IAPState.Purchased, m_debugItemBuying);
                    }
                }
                else
                {
                    // A restore ends with an OK message and clears the waiting flag directly,
                    // since ProductBuyComplete is not called.
                    NativeUtils.ShowMessage(StringTable.GetString("UI/RESTORE_OK_TITLE"), StringTable.GetString("UI/RESTORE_OK_MSG"));
                    m_waitingForStore = false;
                }
            }
        }
    }
    #endregion
}
