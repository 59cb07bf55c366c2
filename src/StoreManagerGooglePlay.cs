/*
 * Connects the Google Play billing plugin to the StoreManager base. Init registers every
 * configured product ID, subscribes to the plugin's purchase, consume, setup and product-detail
 * events, then calls Load to start billing. When setup succeeds it requests product details, and
 * when those arrive the state becomes READY and owned items are reconciled. Purchases only proceed
 * in READY. Consumable purchases are consumed before they are reported as bought, while
 * non-consumables report directly. The shared m_state gates every public call and falls back to
 * NONE when setup or loading fails.
 */
using UnityEngine;

public class StoreManagerGooglePlay : StoreManager
{
	/// <summary>
	/// Failed purchase results carrying this code are treated as already owned: consumables are
	/// consumed anyway, and non-consumables are reported as Restored.
	/// </summary>
	private const int RESPONSE_ITEM_ALREADY_OWNED = 7;
	/// <summary>
	/// A cancel still reports a failure but skips the error message.
	/// </summary>
	private const int RESPONSE_USER_CANCELLED = -1005;
	
	public StoreManagerGooglePlay():base(){}
	
	public override void Init (StoreSettings products)
	{
		base.Init(products);
        
		// Registration and event subscription only happen from NONE, so calling Init while loading
		// or ready adds no duplicate handlers.
		if (m_state == StoreState.NONE)
        {
			for(int i=0; i<products.m_products.Count; i++){
				AndroidInAppPurchaseManager.instance.addProduct(products.m_products[i].ProductId);
			}
			
			AndroidInAppPurchaseManager.ActionProductPurchased +=OnTransactionComplete;
			AndroidInAppPurchaseManager.ActionProductConsumed +=OnProductConsumed;
			
			//when store is loaded and billing is ready.
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished 			+= OnProductsLoaded;
			// Setup completion triggers the product-detail request, and OnProductsLoaded handles
			// its result.
			AndroidInAppPurchaseManager.ActionBillingSetupFinished 				+= OnStoreKitInited;
			
			Load();
		}
	}
	
	protected override void Load ()
	{
		Debug.Log("Loading Store Google");
		// LOADING makes BuyItem and RestorePurchases refuse until products have arrived.
		m_state = StoreState.LOADING;
		AndroidInAppPurchaseManager.instance.loadStore();
    }
	
	public override string GetProductTitleById(string productId){
		// Returns null both before the inventory exists and when the inventory doesn't know the
		// ID.
		if(AndroidInAppPurchaseManager.instance.inventory != null){
			
			GoogleProductTemplate purchasedProduct = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(productId);
			if(purchasedProduct != null){
				return purchasedProduct.title;
			}
		}
		return null;
	}
	
	public override string GetProductPriceById(string productId){
		if(AndroidInAppPurchaseManager.instance.inventory != null){
			
			GoogleProductTemplate purchasedProduct = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(productId);
			if(purchasedProduct != null){
				return purchasedProduct.price;
			}
		}
		return null;
	}
	
	public override void BuyItem(string productId)
	{
		// Every rejection path below shows the same generic buy-failure message.
		if(m_state == StoreState.READY){
			
			if(!string.IsNullOrEmpty(productId))
			{
				// Only IDs present in the loaded inventory are sent to the plugin.
				if(AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(productId) != null)
				{
					// Marks a purchase as in flight before handing off to the plugin.
					m_waitingForStore = true;
					AndroidInAppPurchaseManager.instance.purchase(productId);
				}
				else
				{
					NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
				}
			}
			else
			{
				NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
			}
		}
		else
		{
			NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
		}
	}
	
    override internal void RestorePurchases()
    {
		if(m_state == StoreState.READY)
		{
			// Reconciles from the inventory already loaded rather than querying the store again,
			// and shows the success message whether or not anything was owned.
			ReconcileStoreData();
			NativeUtils.ShowMessage(StringTable.GetString("UI/RESTORE_OK_TITLE"), StringTable.GetString("UI/RESTORE_OK_MSG"));
		}
		else
		{
			NativeUtils.ShowMessage(StringTable.GetString("UI/RESTORE_FAIL_TITLE"), StringTable.GetString("UI/RESTORE_FAIL_MSG"));
		}
	}
	
	public void ReconcileStoreData()
	{
		if(m_state == StoreState.READY)
		{
			// The inventory is present here because READY is only set after a successful product
			// load.
			foreach(GoogleProductTemplate product in AndroidInAppPurchaseManager.instance.inventory.products){
				if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(product.SKU)){
					ReconcileStoreItem(product.SKU);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Consumables only report Purchased from this handler, once the plugin confirms consumption.
	/// </summary>
	private void OnProductConsumed(BillingResult responce) {
		if(responce.isSuccess)
		{
			ProductBuyComplete(IAPState.Purchased, responce.purchase.SKU);
		}
		else
		{
			ProductBuyComplete(IAPState.Failed, responce.purchase.SKU);
			NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
		}
	}
	
	private void OnTransactionComplete(BillingResult responce) {
		// The SKU is read even from failed results so the matching store item can still be found.
		string id = responce.purchase.SKU;
		
		// Matches on StoreItem.ProductId, which prefers the Google ID when one is set.
		StoreSettings.StoreItem item = m_storeSettings.GetStoreItemByProductId(id);
		
		if(item.NotNull())
		{
			Debug.Log("OnTransactionComplete " + id + " Consumable " + item.IsConsumable);
			
			if(item.IsConsumable)
			{
				// For example, a consumable whose purchase fails with code 7 is still consumed, so
				// it can be bought again, and OnProductConsumed then reports it as Purchased.
				bool doConsume = false;
				if(responce.isSuccess)
				{
					doConsume = true;
				}
				else if(responce.response == RESPONSE_ITEM_ALREADY_OWNED)
				{
					doConsume = true;
				}
				else
				{
					ProductBuyComplete(IAPState.Failed, id);
					if(responce.response != RESPONSE_USER_CANCELLED)
					{
						NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
					}
				}
				
				if(doConsume)
				{
					Debug.Log("Consuming " + id);
					AndroidInAppPurchaseManager.instance.consume(id);
				}
			}
			else
			{
				if(responce.isSuccess)
				{
					ProductBuyComplete(IAPState.Purchased, responce.purchase.SKU);
				}
				else if(responce.response == RESPONSE_ITEM_ALREADY_OWNED)
				{
					// An already-owned non-consumable counts as Restored rather than Failed.
					ProductBuyComplete(IAPState.Restored, id);
				}
				else
				{
					ProductBuyComplete(IAPState.Failed, id);
					if(responce.response != RESPONSE_USER_CANCELLED)
					{
						NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
					}
				}
			}
		}
		else
		{
			// A SKU missing from the store settings always reports failure and shows the message.
			ProductBuyComplete(IAPState.Failed, id);
			NativeUtils.ShowMessage(StringTable.GetString("UI/BUY_FAIL_TITLE"), StringTable.GetString("UI/BUY_FAIL_MSG"));
		}
	}
	
	private void OnProductsLoaded(BillingResult result){
		if(result.isSuccess){
			// This is the only place the state becomes READY, and owned items are reconciled
			// immediately.
			m_state = StoreState.READY;
			ReconcileStoreData();
		}
		else
		{
			m_state = StoreState.NONE;
			Debug.Log("Inventory Load Failed");
		}
	}
	
	private void OnStoreKitInited(BillingResult result) {
		if(result.isSuccess){
			// Product details are requested only after billing setup succeeds.
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
			Debug.Log("Store Init");
		}
		else
		{
			m_state = StoreState.NONE;
			Debug.Log("Store Load Failed");
		}
		
	}
	    
}
