/*
 * Android back key handler. Of all active instances only the newest (highest priority) one invokes
 * its event, and one key press is handled once.
 */
using UnityEngine;
using UnityEngine.Events;

public class AndroidBackButton : PriorityStackMonoBehaviour<AndroidBackButton>
{
    // 戻るキーで呼ばれる処理（DialogWindow.OnAndroidBackButtonClick など）
    [SerializeField]
    private UnityEvent onBackButton = new UnityEvent();

    // 同じフレームで二度処理しない（閉じた後に下のボタンが反応しないように）
    private static int handledFrame = -1;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && handledFrame != Time.frameCount && this == Instance)
        {
            handledFrame = Time.frameCount;
            onBackButton.Invoke();
        }
    }
}
