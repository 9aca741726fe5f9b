/*
 * Keeps one scene-wide wrapper around a GoogleAnalyticsV4 component for sending screen, event and
 * purchase-item hits. Awake keeps the first instance, instantiates the settings prefab as its
 * child and keeps both across scene loads; each Log method records a hit and, unless told not to,
 * sends queued hits at once through Dispatch.
 */
using UnityEngine;

/// <summary>
/// Analytics SDKのシンプルラッパークラス
/// </summary>
public class AnalyticsManager : MonoBehaviour {

    /// <summary>
    /// アナリティクスClient
    /// </summary>
    protected static AnalyticsManager instance;
    
    /// <summary>
    /// Google analytics prefab.
    /// </summary>
    public GameObject analyticsSettingPrefab;

    #region private object
    GoogleAnalyticsV4 googleAnalytics;
    #endregion

    /// <summary>
    /// Instance of the send.
    /// </summary>
    public static AnalyticsManager Instance {
        get {
            if (instance == null) {
                // Lazily finds the wrapper in the scene; callers get null if none exists.
                instance = (AnalyticsManager)FindObjectOfType(typeof(AnalyticsManager));
            }

            return instance;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Initialize () {
        // The prefab must carry a GoogleAnalyticsV4 component; otherwise the field stays null and
        // every logging call fails.
        GameObject setting = Instantiate(analyticsSettingPrefab);
        this.googleAnalytics = setting.GetComponent<GoogleAnalyticsV4>();
        // Parenting the settings object makes DontDestroyOnLoad on this object carry it across
        // scene loads too.
        setting.transform.parent = gameObject.transform;
        DontDestroyOnLoad(gameObject);
    }
    
    // Initialization check.
    protected void Awake () {

        if (this != Instance) {
            // A duplicate removes only its own component and leaves the first wrapper in charge.
            Destroy(this);
            return;
        }
        instance.Initialize();
    }

    /// <summary>
    /// Dispatch this instance.
    /// </summary>
    public void Dispatch()
    {
        // Sends every hit queued so far.
        this.googleAnalytics.DispatchHits();
    }

    /// <summary>
    /// 画面動向ログ
    /// </summary>
    /// <param name="screenName">Screen name.日本語名推奨</param>
    public void LogScreen(string screenName, bool dispatch = true)
    {
        this.googleAnalytics.LogScreen(screenName);
        // Passing false queues the hit so several can be sent together with one later Dispatch
        // call.
        if (dispatch) this.Dispatch();
    }

    /// <summary>
    /// 画面上での操作ログ送信
    /// </summary>
    /// <param name="eventCategory">Event category.</param>
    /// <param name="eventAction">Event action.</param>
    /// <param name="eventLabel">Event label.</param>
    /// <param name="value">Value.</param>
    public void LogEvent (string eventCategory, string eventAction, string eventLabel, long value, bool dispatch = true)
    {
        this.googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
        if (dispatch) this.Dispatch();
    }

    /// <summary>
    /// オブジェクト購入関連送信
    /// </summary>
    /// <param name="transactionID">Transaction ID.</param>
    /// <param name="name">Name.</param>
    /// <param name="skuID">Sku I.</param>
    /// <param name="category">Category.</param>
    /// <param name="price">Price.</param>
    /// <param name="quantity">Quantity.</param>
    /// <param name="currrencyCode">Currrency code.</param>
    public void LogItem(string transactionID, string name, string skuID, string category, double price, long quantity, string currrencyCode, bool dispatch = true)
    {
        this.googleAnalytics.LogItem (transactionID, name, skuID, category, price, quantity, currrencyCode);
        if (dispatch) this.Dispatch();
   }
}
