/*
 * Decides when to show a prompt asking the player to rate the app, and records the answer in
 * SaveDataManager's ReviewInfo. AppLaunched counts launches and resets the record when the stored
 * version differs from the bundle version under VersionStringComparer at Level.Minor.
 * CheckShowDialog activates the canvas only if the player has neither rated nor declined, enough
 * days and launches have passed, the reminder delay is over, and a random coin flip passes. The
 * three button handlers hide the canvas, set the matching flag or reminder date, and save.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviewDialog : SingletonMonoBehaviour<ReviewDialog>
{
    // Disableにするから
    protected override bool destroyGameObject{ get { return true; } }

    [SerializeField] PlayerSettingObject playerSetting;

    [SerializeField] GameObject canvasObject;

    /// <summary>
    /// These are the days since firstUseDate that must pass, the launches that must be counted, and
    /// the days to wait after the later button, before the prompt may appear.
    /// </summary>
    [SerializeField] int needDay;
    [SerializeField] int needUseCount = 5;
    [SerializeField] int reminderDay = 1;

	// Use this for initialization
	void Start ()
    {
        // シングルトンでアクセスするので，boolのHIDE管理で持つ
        DontDestroyOnLoad(gameObject);
    }

    // 起動のたびに呼ばれる
    public static void AppLaunched()
    {
        if(SingletonMonoBehaviour<ReviewDialog>.Instance != null)
        {
            SingletonMonoBehaviour<ReviewDialog>.Instance.AddUseCount();
        }
    }

    // SplashScene終了時に呼ばれる
    public static void CheckShowDialog()
    {
        Debug.Log("log:ReviewDialog CheckShowDialog");

        if(SingletonMonoBehaviour<ReviewDialog>.Instance != null)
        {
            if(SingletonMonoBehaviour<ReviewDialog>.Instance.NeedShowDialog())
            {
                SingletonMonoBehaviour<ReviewDialog>.Instance.ShowDialog();
            }
        }
    }

    void AddUseCount()
    {
        string version = playerSetting.bundleVersion;

        ReviewInfo info = SaveDataManager.Instance.ReviewInfo;
        // A missing record compares against null and is treated the same as a new version.
        string infoVersion = info != null ? info.version : null;
        bool existReviewInfo = VersionStringComparer.Equals(version, infoVersion, VersionStringComparer.Level.Minor);

        // 初回バージョン - ファイルなしならばバージョン情報で初期化
        if (!existReviewInfo)
        {
            // CreateFromVersion already counts this launch as one, so the increment below is
            // skipped.
            SaveDataManager.Instance.ReviewInfo = ReviewInfo.CreateFromVersion(version);
            return;
        }

        info.useCount++;
        SaveDataManager.Instance.Save();
    }

    bool NeedShowDialog()
    {
        Debug.Log("log:ReviewDialog NeedShowDialog");

        // This reads info without a null check, so it relies on AddUseCount having created the
        // record on launch.
        ReviewInfo info = SaveDataManager.Instance.ReviewInfo;

        Debug.Log("Checking ratedCurrentVersion:" + info.ratedCurrentVersion);
        // すでに評価していたら表示しない
        if (info.ratedCurrentVersion)
            return false;
        
        Debug.Log("Checking declinedCurrentVersion:" + info.declinedCurrentVersion);
        // すでに「やめておく」を押していたら表示しない
        if (info.declinedCurrentVersion)
            return false;

        System.DateTime firstDay = System.DateTime.FromOADate(info.firstUseDate);
        System.TimeSpan span = System.DateTime.Today.Subtract(firstDay);

        Debug.Log("ReviewDialog TotalDays:" + span.TotalDays);

        // 指定した日数以下なら，まだ表示しない
        if (span.TotalDays < needDay)
            return false;

        Debug.Log("ReviewDialog useCount:" + info.useCount);

        // 起動回数を満たしていないならまだ表示しない
        if (info.useCount < needUseCount)
            return false;

        // 最終表示日から指定した日数を満たしていないならまだ表示しない
        System.DateTime reminder = System.DateTime.FromOADate(info.reminderStartDate);
        // reminderStartDate stays 0 until the later button is used, and FromOADate(0) is the OLE
        // Automation base date far in the past, so this check passes until then.
        System.TimeSpan lastmiss = System.DateTime.Today.Subtract(reminder);

        if (lastmiss.TotalDays < reminderDay)
            return false;

        // ※毎回表示させないためにランダムをいれる
        if (Random.value < 0.5f)
            return false;

        return true;
    }

    void ShowDialog()
    {
        canvasObject.SetActive(true);
    }

    void HideDialog()
    {
        canvasObject.SetActive(false);
    }

    #region ButtonCallback
    public void OnYesButtonClick()
    {
        HideDialog();
        SaveDataManager.Instance.ReviewInfo.ratedCurrentVersion = true;
        SaveDataManager.Instance.Save();

        // Requires an OpenBrowserSwitch on the same GameObject; the rated flag is saved before the
        // store page opens.
        GetComponent<OpenBrowserSwitch>().PlayBrowser();
    }

    public void OnLaterButtonClick()
    {
        HideDialog();
        SaveDataManager.Instance.ReviewInfo.reminderStartDate = System.DateTime.Today.ToOADate();
        SaveDataManager.Instance.Save();
    }

    public void OnNeverButtonClick()
    {
        HideDialog();
        SaveDataManager.Instance.ReviewInfo.declinedCurrentVersion = true;
        SaveDataManager.Instance.Save();
    }
    #endregion
}
