/*
 * Shows a yes/no confirmation dialog through DialogWindow and quits the application only when the
 * player answers yes; Start does nothing.
 */
using UnityEngine;

public class AndroidAppQuit : MonoBehaviour
{
    //--------------ダイアログの描画-------------
    //呼び出す前に
    //DialogWindow.Show(タイトル、内容、ボタン名、ダイアログのタイプ、コールバック)
    //で配置しておく

    void Start()
    {
    }

 	//ゲーム終了ボタンのイベント
 	public void ShowDialogAppQuit()
 	{
 		DialogWindow.Show("かくにん","アプリをとじますか？",DialogWindow.DefaultYesNoButtonLabels, DialogWindow.DialogType.YesNo, 
 			(yes) => 
            	{
		                // The callback gets false for the no button and for the Android back
		                // button, and in both cases the app keeps running.
		                if (yes)
		                {
		                    //アプリ終了
		                    Application.Quit();

		                    Debug.Log("Android Quit");
		                }
            	}
			);
 	}

    //-------------------------------------------

}
