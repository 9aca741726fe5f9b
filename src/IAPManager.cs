/*
 * Keeps one wrapper around the Soomla store for the whole game. Activate starts listening and, the
 * first time, initialises the store with WorkWorkStoreAssets; Deactivate stops passing answers on
 * (the scene that asked is going away). Each request sets IsProcessing at once and clears it when
 * the store answers on a later frame; a request while another is in flight is refused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class IAPManager : SingletonMonoBehaviour<IAPManager>
{
    #region delegates
    public delegate void MarketPurchaseFinisuedCallack(string itemId, PurchaseResult result);
    public delegate void RestoreTransactionsFinishedCallback(bool success);
    public delegate void MarketItemsRefreshFinished(bool success, List<MarketItem> items);
    #endregion

    #region callbacks
    public MarketPurchaseFinisuedCallack OnMarketPurchaseFinisued { get; set; }
    public RestoreTransactionsFinishedCallback OnRestoreTransactionsFinished { get; set; }
    public MarketItemsRefreshFinished OnMarketItemsRefreshFinished { get; set; }
    public Action<string> OnUnexpectedErrorInStore { get; set; }
    #endregion

    private readonly IStoreAssets storeAssets = new WorkWorkStoreAssets();
    private bool isActive; // 待受中

    public IStoreAssets StoreAssets { get { return this.storeAssets; } }

    /// <summary>
    /// True from Activate's store initialisation or a request until the store answers.
    /// </summary>
    public bool IsProcessing { get; private set; }

    #region MonoBehaviour lifecycle
    protected override void Awake()
    {
        if (CheckInstance())
        {
            DontDestroyOnLoad(gameObject);
        }
    }
    #endregion

    #region function
    // 購入の受信開始
    public void Activate()
    {
        this.isActive = true;
        if (SoomlaStore.Initialized || this.IsProcessing)
        {
            return;
        }
        this.IsProcessing = true;
        SoomlaStore.Initialize(this.storeAssets, () => this.IsProcessing = false);
    }

    // 購入の受信終了
    public void Deactivate()
    {
        this.isActive = false;
    }

    public VirtualGood[] GetGoods()
    {
        return this.storeAssets.GetGoods();
    }

    public int GetItemCount(string itemId)
    {
        return StoreInventory.GetItemBalance(itemId);
    }

    public bool IsPurchased(string itemId)
    {
        return GetItemCount(itemId) > 0;
    }

    public void PurchaseItemRequest(string itemId)
    {
        if (!BeginRequest(() => OnMarketPurchaseFinisued?.Invoke(itemId, PurchaseResult.BusyTransaction)))
        {
            return;
        }
        StoreInventory.BuyItem(itemId, bought => EndRequest(
            () => OnMarketPurchaseFinisued?.Invoke(itemId, bought ? PurchaseResult.Success : PurchaseResult.Cancelled)));
    }

    public void RestoreRequest()
    {
        if (!BeginRequest(() => OnRestoreTransactionsFinished?.Invoke(false)))
        {
            return;
        }
        SoomlaStore.RestoreTransactions(success => EndRequest(() => OnRestoreTransactionsFinished?.Invoke(success)));
    }

    public void RefreshMarketItemDetailsRequest()
    {
        if (!BeginRequest(() => OnMarketItemsRefreshFinished?.Invoke(false, null)))
        {
            return;
        }
        SoomlaStore.RefreshMarketItemsDetails(items => EndRequest(() => OnMarketItemsRefreshFinished?.Invoke(items != null, items)));
    }

    public bool GetItemPriceAndCurrencyCode(string itemId, out double price, out string currencyCode)
    {
        MarketItem item = FindMarketItem(itemId);
        price = item != null ? item.Price : 0;
        currencyCode = item != null ? item.MarketCurrencyCode : "";
        return !string.IsNullOrEmpty(currencyCode);
    }

    // 価格表示 (市場から受け取った価格と通貨)
    public string GetItemPriceAndCurrency(string itemId)
    {
        MarketItem item = FindMarketItem(itemId);
        return item != null ? item.MarketPriceAndCurrency : "";
    }

    /// <summary>
    /// Marks a request in flight. A request while another is in flight answers busy at once; one
    /// before the store is initialised is an unexpected store error. Answers reach the callbacks
    /// only while active.
    /// </summary>
    private bool BeginRequest(Action answerBusy)
    {
        if (this.IsProcessing)
        {
            if (this.isActive) answerBusy();
            return false;
        }
        if (!SoomlaStore.Initialized)
        {
            if (this.isActive) OnUnexpectedErrorInStore?.Invoke("Store is not initialized");
            return false;
        }
        this.IsProcessing = true;
        return true;
    }

    private void EndRequest(Action answer)
    {
        this.IsProcessing = false;
        if (this.isActive) answer();
    }

    private MarketItem FindMarketItem(string itemId)
    {
        foreach (VirtualGood good in this.storeAssets.GetGoods())
        {
            var market = good.PurchaseType as PurchaseWithMarket;
            if (good.ItemId == itemId && market != null)
            {
                return market.MarketItem;
            }
        }
        return null;
    }
    #endregion
}
