/*
 * Base for store backends. It holds the load state, the waiting flag and the product settings;
 * subclasses supply loading, buying, restoring and product text. UpdateStore retries Load while
 * the state is NONE, and ProductBuyComplete turns a purchase result into OnProductPurchased and
 * clears the waiting flag.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public abstract class StoreManager
{
    #region constants
    public enum StoreState
    {
        NONE,
        LOADING,
        READY
    }

    public enum IAPState
    {
        Purchased,
        Failed,
        Deferred,
        Restored
    }
    #endregion

    public event StoreEvent OnProductPurchased;
    public event ReconcileEvent OnReconcileStoreItem;

    /// <summary>
    /// NONE until a subclass's Load moves it on; IsReady is true only at READY.
    /// </summary>
    protected StoreState m_state = StoreState.NONE;
    /// <summary>
    /// Set by subclasses when a buy or restore starts, and cleared in ProductBuyComplete.
    /// </summary>
    protected bool m_waitingForStore;
    protected StoreSettings m_storeSettings;

	public virtual void Init(StoreSettings products) {
        m_storeSettings = products;
    }

    public abstract void BuyItem(string productId);

    internal abstract void RestorePurchases();

	protected abstract void Load();

	public abstract string GetProductPriceById(string productId);
	public abstract string GetProductTitleById(string product);

    public bool IsWaitingForStore {
        get {
            return m_waitingForStore;
        }
    }
    /// <summary>
    /// Calls Load each time while nothing has loaded and the network is reachable, so it keeps
    /// retrying on every call.
    /// </summary>
    public virtual void UpdateStore() {
        if(m_state == StoreState.NONE && Application.internetReachability != NetworkReachability.NotReachable)//only keep trying if state failed, also do not call in EDITOR IF NO CONNECTION
            Load();
    }

    /// <summary>
    /// Raises the reconcile event only when something has subscribed.
    /// </summary>
    protected void ReconcileStoreItem( string productId )
    {
        if (OnReconcileStoreItem != null)
        {
            OnReconcileStoreItem( productId );
        }
    }

    /// <summary>
    /// Purchased and Restored both report success, and Failed reports failure. Deferred raises no
    /// event but still clears the waiting flag.
    /// </summary>
    protected virtual void ProductBuyComplete( IAPState state, string productId )
    {
        switch (state)
        {
            case IAPState.Purchased:
            case IAPState.Restored:
                if (OnProductPurchased != null)
                {
                    OnProductPurchased(true, productId);
                }
                break;
            case IAPState.Failed:
                if (OnProductPurchased != null)
                {
                    OnProductPurchased(false, productId);
                }
                break;
            case IAPState.Deferred:
                break;
        }

        m_waitingForStore = false;
    }

    internal bool IsReady() {
        return (m_state == StoreState.READY);
    }

    public delegate void StoreEvent(bool result, string productId);
    public delegate void ReconcileEvent(string productId);
}
