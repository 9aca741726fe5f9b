/*
 * A single shared modal dialog, loaded from the Menu/DialogWindow resource the first time it is
 * needed. It shows a title and message with yes/no buttons, an OK button, no buttons, or a
 * spinning indicator. Show fills in the texts, stores the callback and switches child objects by
 * type. A button click hides the root object and then calls the stored callback once with the
 * answer. Showing reads the root object's active state, and DialogWindowHavingQueue polls it to
 * decide when to show its next dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogWindow : SingletonMonoBehaviour<DialogWindow>
{
    [SerializeField]
    private GameObject rootObject;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text lowMessageText;
    [SerializeField]
    private Text yesButtonText;
    [SerializeField]
    private Text noButtonText;
    [SerializeField]
    private Text okButtonText;
    [SerializeField]
    private GameObject yesnoBtnObject;
    [SerializeField]
    private GameObject okBtnObject;
    [SerializeField]
    private Image indicatorImage;

    /// <summary>
    /// Kept until the next button click; a later Show overwrites it, so the earlier callback is
    /// dropped without being called.
    /// </summary>
    private Action<bool> onResult;

    public enum DialogType { Messeage, YesNo, OK, Indicator};
    public DialogType currentType {get; private set;}

    public static readonly string[] DefaultYesNoButtonLabels = new string[] { "はい", "いいえ" };
    public static readonly string[] DefaultOkButtonLabels = new string[] { "OK" };

    public bool Showing
    {
        // MakeInstance runs first, so reading Showing can create the dialog if it does not exist
        // yet.
        get { MakeInstance(); return rootObject.activeSelf; }
    }

    protected override bool destroyGameObject
    {
        get { return true; }
    }

    private void _Show(string title, string message, string[] buttonLabels, DialogType type, Action<bool> onResult)
    {
        // メッセージを設定
        titleText.text = title;
        messageText.text = message;
        // lowMessageText carries the same message, but only the Indicator type shows it, in place
        // of the title and message.
        lowMessageText.text = message;
        // ボタンのラベルを設定
        yesButtonText.text = buttonLabels != null && buttonLabels.Length >= 1 ? buttonLabels[0] : string.Empty;
        noButtonText.text = buttonLabels != null && buttonLabels.Length >= 2 ? buttonLabels[1] : string.Empty;
        okButtonText.text = buttonLabels != null && buttonLabels.Length >= 1 ? buttonLabels[0] : string.Empty;
        // コールバックを設定
        this.onResult = onResult;
        currentType = type;

        titleText.gameObject.SetActive(type != DialogType.Indicator);
        messageText.gameObject.SetActive(type != DialogType.Indicator);
        lowMessageText.gameObject.SetActive(type == DialogType.Indicator);
        indicatorImage.gameObject.SetActive(type == DialogType.Indicator);
        //以下ボタンの表示不表示
        yesnoBtnObject.SetActive(type == DialogType.YesNo);
        okBtnObject.SetActive(type == DialogType.OK);
        // ダイアログが非表示なら表示する
        rootObject.SetActive(true);
    }

    void Update()
    {
        if(Showing && currentType == DialogType.Indicator)
        {
            // Spins clockwise at half a turn per second, scaled by frame time so the speed does
            // not depend on frame rate.
            indicatorImage.transform.Rotate(0f, 0f, -180f * Time.deltaTime);
        }
    }

    private void _Hide()
    {
        rootObject.SetActive(false);

    }

    protected override void Awake()
    {
        // Hides only when CheckInstance returns true, so the kept dialog starts hidden.
        if (CheckInstance())
        {
            _Hide();
        }
    }

    public void OnButtonClick(bool yes)
    {
        // Hidden and cleared before the callback runs, so a callback that opens a new dialog keeps
        // it shown with its own callback.
        _Hide();
        if (onResult != null)
        {
            var cb = onResult;
            this.onResult = null;
            cb(yes);
        }
    }

    public static void Show(string title, string message, string[] buttonLabels, DialogType type, Action<bool> onResult)
    {
        MakeInstance();
        Instance._Show(title, message, buttonLabels, type, onResult);
    }

    public static void Hide()
    {
        if (Instance)
        {
            Instance._Hide();
        }
    }

    public void OnAndroidBackButtonClick()
    {
        // Back counts as OK for an OK dialog and as no for a yes/no dialog; Messeage and Indicator
        // dialogs ignore it.
        switch(currentType)
        {
            case DialogType.OK:
            OnButtonClick(true);
            break;

            case DialogType.YesNo:
            OnButtonClick(false);
            break;
        }
    }

    public static void MakeInstance()
    {
        if (instance == null)
        {
            // Loads the prefab and keeps its DialogWindow as the instance, then asks Unity to
            // unload assets that are no longer referenced.
            var prefab = Resources.Load("Menu/DialogWindow");
            GameObject dialogObject = (GameObject)Instantiate(prefab);
            instance = dialogObject.GetComponent<DialogWindow>();
            prefab = null;
            Resources.UnloadUnusedAssets();
        }
    }
}
