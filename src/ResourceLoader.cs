/*
 * Loads assets from Resources on the shared ResourceLoader coroutine host, hands the first match
 * to a callback, then frees unused assets.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class ResourceLoader : SingletonMonoBehaviour<ResourceLoader>
{
	/// <summary>
	/// リソースロード開始
	/// </summary>
	public static void Load<T>(string path, Action<string, T> onLoad, Func<T, bool> condition = null) where T : UnityEngine.Object
	{
		Instance.StartCoroutine(LoadCoroutine(path, onLoad, condition));
	}

	/// <summary>
	/// リソースロード
	/// </summary>
	/// <param name="path">ファイル名</param>
	/// <param name="onLoad">ロード終了後に呼ばれる処理</param>
	/// <param name="condition">リソースを条件で絞り込む</param>
	public static IEnumerator LoadCoroutine<T>(string path, Action<string, T> onLoad, Func<T, bool> condition = null) where T : UnityEngine.Object
	{
		// 初期化
		if (condition == null)
		{
			// Without a condition, the first asset found under the path is taken.
			condition = x => true;
		}

		// ロード
		T asset = Resources.LoadAll<T>(path).FirstOrDefault(condition);
		// The callback runs in the same frame as the call, and it receives null when nothing
		// matched.
		if (onLoad != null)
		{
			onLoad(path, asset);
		}

		// キャッシュ破棄
		yield return null;
		yield return Resources.UnloadUnusedAssets();
	}
}
