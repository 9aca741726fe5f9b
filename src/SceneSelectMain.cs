/*
 * Runs the scene select screen with its pages of packs. Start resumes purchase handling and works
 * out which packs are available from purchases. It then builds the daily content list from the
 * level names of unavailable packs, returns to the remembered page, and waits for the daily bundle
 * check before initializing each pack. Each frame it updates the indicators and arrows and, unless
 * SetPageZero has been called, stores the current page in a static field so the next visit opens
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

public class SceneSelectMain : MonoBehaviour
{
    [SerializeField] ScrollRectCustom scroll;
    [SerializeField] Image[] pageIndicators;
    [SerializeField] Sprite pageOn;
    [SerializeField] Sprite pageOff;
    [SerializeField] SceneSelectPack[] packs;
    /// <summary>
    /// Matches packs by index and must be at least as long as packs; Inspector values are defaults
    /// that CheckPurchase may overwrite.
    /// </summary>
    [SerializeField] bool[] packAvailable;

    #region ArrowBtn-------------

    [SerializeField] GameObject arrowBtnL;
    [SerializeField] GameObject arrowBtnR;

    #endregion ArrowBtn-----------

    [SerializeField] GameObject sideObject;

    [SerializeField] Sprite notAvailableCopy;

    [SerializeField] DailyContentChecker dailyChecker;

    // 初期的にはtrueだが，画像のロードなどをしているのでメソッドで明示的に帰ってきた時のため
    bool isCheckingPage = true;

    /// <summary>
    /// This is static, so it outlives this object and carries the page over to the next load of the
    /// screen.
    /// </summary>
    static int selectingPage = 0;

    // Use this for initialization
    IEnumerator Start()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(AudioManager.BGM.ID.BGM_top);

        // 購入の受信再開
        if (IAPManager.Instance != null)
        {
            IAPManager.Instance.Activate();
        }

        // thisを置いておくとそれ自体でStart()の中では待てないのでわける
        Initialize();

        // ダウンロード完了後にコンテンツを生成する
        yield return StartCoroutine(dailyChecker.CheckDailyContentDownload());

        // Runs only after the download coroutine ends, so CheckAndGetDailySceneInfo can see a
        // newly downloaded bundle file.
        SetupPackItems();
    }

    void OnDestroy()
    {
        // 購入の待受を終了
        if (IAPManager.Instance != null)
        {
            IAPManager.Instance.Deactivate();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdatePageIndicator();
        UpdateArrowBtns();

        // ページ選択はLoadをしていないとき
        // 画面右上から動いたときと，右下から動いたとき記憶する
        if (isCheckingPage)
        {
            selectingPage = scroll.GetCurrentPageIndex(0);
        }

        // The Space key picks a random active object in sideObject, then another one inside its
        // curObj; both need ActiveObjectSelector components.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            sideObject.GetComponent<ActiveObjectSelector>().SelectObjectRandom();
            sideObject.GetComponent<ActiveObjectSelector>().curObj.GetComponent<ActiveObjectSelector>().SelectObjectRandom();
        }

    }

    void Initialize()
    {
        // 購入判定
        CheckPurchase();

        // 本日のコンテンツリスト取得
        SetupDailyContentList();

        // ページもどってきたらその状態にして始める
        scroll.SetPage(selectingPage, 0);
    }

    // パックの描画
    void SetupPackItems()
    {
        // 外に持っているのがすこし負担なのでなげるrequest
        SceneInfo dailySceneInfo = DailyContentChecker.CheckAndGetDailySceneInfo();

        for (int i = 0; i < packs.Length; i++)
        {
            packs[i].Initialize(packAvailable[i], dailySceneInfo, notAvailableCopy);
        }
    }

    void SetupDailyContentList()
    {
        List<string> dailyContentElements = new List<string>();
        for (int i = 0; i < packs.Length; i++)
        {
            // 使用可能パックならばスキップする
            if (packAvailable[i])
                continue;

            // Only unavailable packs contribute, in pack order, so the daily item comes from
            // content the player has not unlocked.
            string[] levelNames = packs[i].ItemLevelNames;
            dailyContentElements.AddRange(levelNames);
        }

        dailyChecker.SetupOrderdTargetContentList(dailyContentElements.ToArray());
    }

    private void UpdatePageIndicator()
    {
        int currentPageNumber = scroll.GetCurrentPageIndex(0);
        for (int i = 0; i < pageIndicators.Length; i++)
        {
            pageIndicators[i].sprite = (i == currentPageNumber) ? pageOn : pageOff;
        }
    }

    // ArrowボタンのActive管理
    private void UpdateArrowBtns()
    {
        int currentPageNumber = scroll.GetCurrentPageIndex(0);
        if (currentPageNumber == 0)
        {
            arrowBtnL.SetActive(false);
        }
        else
        {
            arrowBtnL.SetActive(true);
        }

        if (currentPageNumber == pageIndicators.Length - 1)
        {
            arrowBtnR.SetActive(false);
        }
        else
        {
            arrowBtnR.SetActive(true);
        }
    }

    void CheckPurchase()
    {
        if(IAPManager.Instance == null)
            return;

        // packsIndexの1以降が商品リスト
        var items = IAPManager.Instance.StoreAssets.GetGoods();
        for (int i = 0; i < packs.Length; i++)
        {
            // Pack 0 has no store item, and pack i reads goods entry i - 1; for example, with two
            // goods, pack 1 reads goods[0], pack 2 reads goods[1], and pack 3 keeps its Inspector
            // value.
            int itemsIndex = (i - 1);
            if (itemsIndex < 0 || itemsIndex >= items.Length)
                continue;

            packAvailable[i] = IAPManager.Instance.IsPurchased(items[itemsIndex].ItemId);
        }
    }

    public void SetPageZero()
    {
        // Stops Update from recording the page, so the reset to zero is not overwritten on the
        // next frame.
        isCheckingPage = false;
        selectingPage = 0;
    }
}
