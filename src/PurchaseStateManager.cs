/*
 * Runs the shop screen as a per-frame state machine over the store wrapper IAPManager. Button
 * handlers only record a requested state and item id. Update_Stay turns that request into a store
 * call and moves to Purchase or Restore, and those states wait until IAPManager stops processing
 * before going back to Stay. Store results arrive through the callbacks registered in
 * PurchaseInitialize, which update panels, show the error dialog, log analytics and set
 * checkDownloadFlag. Each frame, Update checks the busy panel and the deferred download before it
 * runs the current state's action.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Soomla.Store;

public class PurchaseStateManager : MonoBehaviour
{
    public const string TRANSNAME_WORKWORK = "WorkWorkTransaction";
    public const string CATEGNAME_WORKWORK = "Package";

    /// <summary>
    /// Unknown is the enum default and has no action, so nothing runs until Start sets Initialize;
    /// Stay is the only state that takes requests.
    /// </summary>
    private enum SceneState
    {
        Unknown,
        Initialize,
        Stay,
        Purchase,
        Restore,
        Detail
    }

    [SerializeField] private RectTransform processingPanel; // 処理中表示パネル
    /// <summary>
    /// Serialized pairs of panel and item id, matched to the store goods by array order.
    /// </summary>
    [SerializeField] private ItemIdAndPanel[] itemIdAndPanelList; // アイテム情報

    private SceneState State { get; set; }
    /// <summary>
    /// RequestedState and RequestedItemId hold a click until Update_Stay consumes it; any later
    /// SetState clears both.
    /// </summary>
    private SceneState RequestedState { get; set; }
    private string RequestedItemId { get; set; }

    private Dictionary<SceneState, Action> updateActionMap = new Dictionary<SceneState, Action>();

    /// <summary>
    /// True in every state except Stay, for example during Initialize or while a purchase or
    /// restore is waiting on the store.
    /// </summary>
    public bool IsBusy { get { return this.State != SceneState.Stay; } }


    // アセットバンドルダウンロード管理
    public bool checkDownloadFlag = false;

    private void Awake()
    {
        this.updateActionMap[SceneState.Unknown] = null;
        this.updateActionMap[SceneState.Initialize] = this.Update_Initialize;
        this.updateActionMap[SceneState.Stay] = this.Update_Stay;
        this.updateActionMap[SceneState.Purchase] = this.Update_Purchase;
        this.updateActionMap[SceneState.Restore] = this.Update_Restore;
        this.updateActionMap[SceneState.Detail] = this.Update_Detail;
    }

    /// <summary>
    /// The callbacks are registered and the store is activated before the state becomes Initialize,
    /// whose update waits for IAPManager to finish processing before it builds the panels.
    /// </summary>
    private void Start()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_top", false, 0);
        this.PurchaseInitialize();
        this.SetState(SceneState.Initialize);
    }

    private void OnDestroy()
    {
        this.PurchaseTermintate();
    }

    /// <summary>
    /// A flag set by a store callback is acted on at the start of a later Update, not inside the
    /// callback.
    /// </summary>
    private void Update()
    {
        this.CheckProcessing();
        CheckDownloadAssetBundleFlag();

        Action a;
        if (this.updateActionMap.TryGetValue(this.State, out a))
        {
            if (a != null)
            {
                a();
            }
        }
    }

    // 課金初期化
    private void PurchaseInitialize()
    {
        Debug.Log("PurchaseStateManager.PurchaseInitialize");
        IAPManager.Instance.OnMarketPurchaseFinisued = this.OnPurchaseFinished;
        IAPManager.Instance.OnRestoreTransactionsFinished = this.OnRestoreFinished;
        IAPManager.Instance.OnUnexpectedErrorInStore = this.OnUnexpectedErrorInStore;
        IAPManager.Instance.Activate();
    }

    // 課金終了化
    private void PurchaseTermintate()
    {
        IAPManager.Instance.Deactivate();
    }

    // シーン初期化
    private void SceneInitialize()
    {
        Debug.Log("PurchaseStateManager.SceneInitialize");
        VirtualGood[] goods = IAPManager.Instance.GetGoods();
        // Goods and panels are paired by index, so GetGoods must return at least as many goods as
        // itemIdAndPanelList has entries; the id read here is also the one SearchPanel later
        // matches.
        for (int i = 0; i < this.itemIdAndPanelList.Length; i = i + 1)
        {
            ItemIdAndPanel ip = this.itemIdAndPanelList[i];
            ip.itemId = goods[i].ItemId;
            ip.itemPanel.Initialize(this, ip.itemId, this.IsPurchased(ip.itemId), this.GetPrice(ip.itemId));
        }
    }

    // 状態設定
    private void SetState(SceneState state)
    {
        Debug.Log("PurchaseStateManager.SetState : " + state.ToString());
        this.State = state;
        // The request is cleared on every transition, so one click causes at most one store call,
        // and a click recorded while busy is dropped when the busy state ends.
        this.RequestedState = SceneState.Unknown;
        this.RequestedItemId = null;
    }

    // 更新 初期化
    private void Update_Initialize()
    {
        if (IAPManager.Instance.IsProcessing)
        {
            return;
        }

        this.SceneInitialize();
        this.SetState(SceneState.Stay);
    }

    // 更新 静止状態
    private void Update_Stay()
    {
        // Purchase and restore start the store call here and then wait; Detail sends nothing.
        if (this.RequestedState == SceneState.Purchase)
        {
            this.RequestPurchase(this.RequestedItemId);
            this.SetState(SceneState.Purchase);
        }
        else if (this.RequestedState == SceneState.Restore)
        {
            this.RequestRestore();
            this.SetState(SceneState.Restore);
        }
        else if (this.RequestedState == SceneState.Detail)
        {
            this.SetState(SceneState.Detail);
        }
    }

    // 更新 購入
    private void Update_Purchase()
    {
        // Panel updates and errors come from OnPurchaseFinished; this state only waits for the
        // store to go idle before it accepts new clicks.
        if (IAPManager.Instance.IsProcessing)
        {
            return;
        }

        this.SetState(SceneState.Stay);
    }

    // 更新 復元
    private void Update_Restore()
    {
        if (IAPManager.Instance.IsProcessing)
        {
            return;
        }

        this.SetState(SceneState.Stay);
    }

    // 更新 詳細
    private void Update_Detail()
    {
        // Detail lasts a single frame and only returns to Stay.
        this.SetState(SceneState.Stay);
    }

    // 購入をリクエスト
    private void RequestPurchase(string itemId)
    {
        Debug.Log("PurchaseStateManager.RequestPurchase : " + itemId);
        IAPManager.Instance.PurchaseItemRequest(itemId);
        // イベント ログを送る
        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "RequestPurchase", itemId, 0, true);
    }

    // 復元をリクエスト
    private void RequestRestore()
    {
        Debug.Log("PurchaseStateManager.RequestRestore");
        IAPManager.Instance.RestoreRequest();
        // イベント ログを送る
        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "RequestRestore", string.Empty, 0, true);
    }

    // 購入終了
    private void OnPurchaseFinished(string itemId, PurchaseResult result)
    {
        Debug.Log("PurchaseStateManager.OnPurchaseFinished : " + itemId + ", " + result.ToString());
        // A successful purchase marks the matching panel as bought, logs the item revenue if the
        // store knows its price and currency, and schedules the content download; any other result
        // shows the error dialog. Both paths log the result as an integer.
        if (result == PurchaseResult.Success)
        {
            PurchaseItemPanel panel = this.SearchPanel(itemId);
            if (panel != null)
            {
                panel.IsPurchased = true;
            }

            double priceValue;
            string currencyCode;
            if (IAPManager.Instance.GetItemPriceAndCurrencyCode(itemId, out priceValue, out currencyCode))
            {
                // 購入完了のイベント ログを送る
                AnalyticsManager.Instance.LogItem(TRANSNAME_WORKWORK, itemId, itemId, CATEGNAME_WORKWORK, priceValue, 1, currencyCode, true);
            }

            // パッケージを必要とする引導画エントリーが存在する場合は、ダウンロードをして使えるようにしておく
            // ただし、オーバーレイのすぐ下で行われる可能性があるので、
            // Update() にチェック処理を設け、更新終了後に実施するようにした
            this.checkDownloadFlag = true;

            // イベント ログを送る
            AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnPurchaseFinished", itemId, (int)result, true);
        }
        else
        {
            this.ShowErrorDialog();

            // イベント ログを送る
            AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnPurchaseFinished", itemId, (int)result, true);
        }
    }

    // 復元終了
    private void OnRestoreFinished(bool success)
    {
        Debug.Log("PurchaseStateManager.OnRestoreFinished : " + success.ToString()); 
        // A restore rebuilds every panel from the store's item counts rather than updating one,
        // since any number of items may have come back.
        if (success)
        {
            // シーンを初期化
            this.SceneInitialize();

            // パッケージを必要とする引導画エントリーが存在する場合は、ダウンロードをして使えるようにしておく
            // ただし、オーバーレイのすぐ下で行われる可能性があるので、
            // Update() にチェック処理を設け、更新終了後に実施するようにした
            this.checkDownloadFlag = true;

            // イベント ログを送る
            AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnRestoreFinished", "Success", 0, true);
        }
        else
        {
            this.ShowErrorDialog();

            // イベント ログを送る
            AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnRestoreFinished", "Failure", 1, true);
        }
    }

    // 予期せぬストアエラー
    private void OnUnexpectedErrorInStore(string message)
    {
        this.ShowErrorDialog();

        // イベント ログを送る
        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnUnexpectedErrorInStore", message, 0, true);
    }

    // 購入ボタン・クリック時
    public void OnPurchaseButtonClick(string itemId)
    {
        Debug.Log("PurchaseStateManager.OnPurchaseButtonClick : " + itemId);
        // Being busy only logs a warning; the request is still recorded and waits for Update_Stay,
        // which runs only in Stay.
        if (this.IsBusy)
        {
            Debug.LogWarning("Current state is busy");
        }
        this.RequestedState = SceneState.Purchase;
        this.RequestedItemId = itemId;

        // イベント ログを送る
        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnPurchaseButtonClick", itemId, 0, true);
    }

    // 詳細ボタン・クリック時
    public void OnDetailButtonClick(string itemId)
    {
        Debug.Log("PurchaseStateManager.OnDetailButtonClick : " + itemId);
        if (this.IsBusy)
        {
            Debug.LogWarning("Current state is busy");
        }
        this.RequestedState = SceneState.Detail;
        this.RequestedItemId = itemId;
    }

    // 復元ボタン・クリック時
    public void OnRestoreButtonClick()
    {
        Debug.Log("PurchaseStateManager.OnRestoreButtonClick");
        if (this.IsBusy)
        {
            Debug.LogWarning("Current state is busy");
        }
        this.RequestedState = SceneState.Restore;

        // イベント ログを送る
        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "OnRestoreButtonClick", string.Empty, 0, true);
    }

    // 購入状況を取得
    private bool IsPurchased(string itemId)
    {
        // An item counts as bought when the store holds at least one, so a count of 0 gives false
        // and 1 gives true.
        int num = IAPManager.Instance.GetItemCount(itemId);
        return (num > 0);
    }

    // 価格を取得
    private string GetPrice(string itemId)
    {
        return IAPManager.Instance.GetItemPriceAndCurrency(itemId);
    }

    // 商品パネルを取得
    private PurchaseItemPanel SearchPanel(string itemId)
    {
        // Returns the first panel whose runtime id matches, or null when no panel matches; the
        // caller then skips the panel update.
        foreach (ItemIdAndPanel ip in this.itemIdAndPanelList)
        {
            if (ip.itemId == itemId)
            {
                return ip.itemPanel;
            }
        }

        return null;
    }

    // 処理中表示チェック
    private void CheckProcessing()
    {
        // SetActive is called only when the panel's state differs from IAPManager.IsProcessing, so
        // the panel follows the store's busy flag without being reset every frame.
        if (IAPManager.Instance.IsProcessing && !this.processingPanel.gameObject.activeSelf)
        {
            this.processingPanel.gameObject.SetActive(true);
        }
        else if (!IAPManager.Instance.IsProcessing && this.processingPanel.gameObject.activeSelf)
        {
            this.processingPanel.gameObject.SetActive(false);
        }
    }

    // アセットバンドルのダウンロードフラグチェック
    private void CheckDownloadAssetBundleFlag()
    {
        if (this.checkDownloadFlag)
        {
            // The flag is cleared before the call, so the download starts once per setting, even
            // if several purchases finish before the next Update.
            this.checkDownloadFlag = false;
            SingletonMonoBehaviour<AssetBundleSceneLoader>.Instance.ExecuteAssetBundleUpdate();
        }
    }

    // エラー・ダイアログ
    private void ShowErrorDialog()
    {
        // Shown on every store failure path: a failed purchase, a failed restore and an unexpected
        // store error.
        DialogWindow.Show("しっぱいしました", "つうしんじょうたいを\nかくにんしてください", DialogWindow.DefaultOkButtonLabels, DialogWindow.DialogType.OK, null);
    }

    [Serializable]
    private class ItemIdAndPanel
    {
        /// <summary>
        /// Not saved with the scene; SceneInitialize fills it from the store goods each time it
        /// runs.
        /// </summary>
        [NonSerialized]
        public string itemId = string.Empty;
        public PurchaseItemPanel itemPanel;
    }
}
