/*
 * Picks one scene per day from an ordered list of level names and makes sure its asset bundle is
 * on disk. SetupOrderdTargetContentList must run first to fill the static list. GetDailySceneInfo
 * indexes that list by the day count of today's local date, so the pick moves through the list in
 * order, one entry per day. CheckDailyContentDownload is a coroutine that downloads the day's
 * bundle when it is missing. CheckAndGetDailySceneInfo returns the daily scene only when it can be
 * used without a download.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class DailyContentChecker : MonoBehaviour {
    // Level名
    static List<SceneInfo> orderdContentList;

    SceneInfoObject sceneInfo { get{ return SingletonMonoBehaviour<SceneLoader>.Instance.SceneInfo; } }

    public void SetupOrderdTargetContentList(string[] levelNames)
    {
        // The list keeps the input order and length, with one FindSceneInfo lookup per name; an
        // empty array gives an empty list, which GetDailySceneInfo treats as no daily content.
        orderdContentList = levelNames.Select((_levelName) => { return sceneInfo.FindSceneInfo(_levelName); }).ToList();
    }

    public IEnumerator CheckDailyContentDownload()
    {
        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "CheckDailyContentDownload", "CheckingDaily", 0, true);

        SceneInfo dailyInfo = FindSceneNeedUpdateDailyAssetBundle();
        if (dailyInfo == null)
            yield break;

        AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "CheckDailyContentDownload", "NeedUpdateDailyAssetsBundle", 0, true);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL, "CheckDailyContentDownload", "NetworkNotReachable", 0, true);
            yield break;
        }

        // The coroutine waits on this flag, which only onFinish sets; if the loader does not call
        // onFinish, the WaitUntil below keeps waiting.
        bool finish = false;
        var request = new AssetBundleSceneLoader.ExecuteRequest()
        {
            assetBundleInfos = new SceneInfo[] { dailyInfo },
            needRetry = false,
            onFinish = () => { finish = true; }
        };

        SingletonMonoBehaviour<AssetBundleSceneLoader>.Instance.ExecuteAssetBundleUpdate(request);

        yield return new WaitUntil(() => { return finish; });
    }

    /// <summary>
    /// Returns a scene only when a download is needed: asset bundles are in use, a daily scene
    /// exists, it is an asset bundle, and no file exists yet at its persistent path; any other case
    /// gives null.
    /// </summary>
    SceneInfo FindSceneNeedUpdateDailyAssetBundle()
    {
        Debug.Log("FindSceneNeedUpdateDailyAssetBundle");

        if (!sceneInfo.useAssetBundle)
        {
            Debug.Log("AllBundled");
            return null;
        }

        SceneInfo dailySceneInfo = GetDailySceneInfo();
        if (dailySceneInfo == null)
        {
            Debug.Log("NoDailyContent");
            return null;
        }

        Debug.Log("DailySceneInfo:" + dailySceneInfo.levelName);

        if (!dailySceneInfo.isAssetBundle)
        {
            Debug.Log("NotAssetBundle");
            return null;
        }

        if(File.Exists(dailySceneInfo.assetBundlePersistentPath))
        {
            Debug.Log("AlreadyDownloaded");
            return null;
        }

        return dailySceneInfo;
    }

    static SceneInfo GetDailySceneInfo()
    {
        // リストが未初期化もしくは空っぽ
        if (orderdContentList == null || orderdContentList.Count <= 0)
            return null;

        long ticks = System.DateTime.Today.Ticks;  // 現在の日付取得
        long datenum = ticks / (10000L * 1000);     // Ticksを秒単位の値に確度を落とす
        // There are 10,000,000 ticks in a second and 86,400 seconds in a day. For example, day
        // 738,000 with 7 items gives index 738000 % 7 = 4.
        long daycount = (datenum / (60L * 60 * 24));    // 秒単位の値から「日」を計算する
        // The remainder is always below Count, so the cast to int cannot overflow.
        int index = (int)(daycount % orderdContentList.Count); // 「日」にリスト数から余剰計算
        return orderdContentList[index];
    }

    // ※ここはstaticの方がBundle向けなのでわけた
    public static SceneInfo CheckAndGetDailySceneInfo()
    {
        // Null means there is no daily scene or its bundle still has to be downloaded; if no
        // SceneLoader instance exists, the useAssetBundle check is skipped and the bundle checks
        // decide.
        SceneInfo dailySceneInfo = GetDailySceneInfo();
        if (dailySceneInfo == null)
            return null;

        // AssetBundle向けでない
        if (SingletonMonoBehaviour<SceneLoader>.Instance != null && !SingletonMonoBehaviour<SceneLoader>.Instance.SceneInfo.useAssetBundle)
            return dailySceneInfo;

        // AssetBundleではない
        if (!dailySceneInfo.isAssetBundle)
            return dailySceneInfo;
            
        if(File.Exists(dailySceneInfo.assetBundlePersistentPath))
            return dailySceneInfo;
        
        return null;
    }
}
