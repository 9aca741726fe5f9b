/*
 * Boot-scene object. Holds the analytics category of purchase and content events, and counts each
 * launch for the review prompt, then checks the prompt once the boot is over. It survives scene
 * changes, so a copy from a reloaded boot scene removes itself and counts nothing.
 */
using UnityEngine;

public class GameManager : SingletonMonoBehaviour<GameManager>
{
    // 課金・コンテンツ更新の計測カテゴリ
    public static string PURCHASE_CATEGORY_LABEL = "Purchase";

    #region MonoBehaviour lifecycle
    protected override void Awake()
    {
        if (CheckInstance())
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        if (Instance != this)
        {
            return;
        }
        // 起動のたびに
        ReviewDialog.AppLaunched();
        // 起動処理の終わりに（AppLaunchedの後でなければならない）
        ReviewDialog.CheckShowDialog();
    }
    #endregion
}
