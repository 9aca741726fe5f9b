/*
 * Button handler that sends the chosen scene to CustomSceneLoader and ignores the request result,
 * so a press during a load does nothing.
 */
using UnityEngine;

/// <summary>
///  メニュー画面からシーンを選択した際に、遷移を行うスクリプト
/// </summary>
public class SceneLoadLevel : MonoBehaviour
{
	//遷移先のシーン
	[SceneNameAttribute(true)]
	public string tgtScene;

	[SerializeField]
	private bool useJingle;

	/// <summary>
	///  遷移先のシーンに切り替えます
	/// </summary>
	public void SelectScene()
	{
		CustomSceneLoader.Instance.LoadLevelAsync(tgtScene, useJingle);
	}
}
