/*
 * Makes sure purchased content scenes exist as asset bundles in persistent storage, then loads
 * scenes from them. An update request finds purchased bundle scenes whose file is missing and
 * removes their other versions. It then copies each bundle from streaming assets or downloads it
 * from S3, one at a time, and stops at the first failure. Dialogs show progress and failures,
 * analytics records each step, and a failed request can be queued for a retry that Update runs on
 * the next frame. Bundle scene loads report back through an AssetBundleLoadInfo that SceneLoader
 * polls.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssetBundleSceneLoader : SingletonMonoBehaviour<AssetBundleSceneLoader>
{
	//===============================================
	public class ExecuteRequest
	{
		/// <summary>
		/// Holds the scenes to fetch; needRetry chooses between a retry button and a plain OK that
		/// still calls onFinish.
		/// </summary>
		public SceneInfo[] assetBundleInfos;
		public bool needRetry;
		public Action onFinish;
	}
	//===============================================
	public enum LoadState
	{
		AssetBundle,
		Level,
		End,
	}

	//===============================================
	public static string streamingBasePath
	{
		get { return Application.streamingAssetsPath + "/AssetBundles"; }
	}

	public static string streamingBaseUrl
	{
		get { return streamingBasePath; }
	}

	public static string persistentBasePath
	{
		get
		{
			return Application.persistentDataPath + "/AssetBundles";
		}
	}

	public static string persistentBaseUrl
	{
		get { return "file://" + persistentBasePath; }
	}

	//===============================================
	AssetBundle assetBundle;
	/// <summary>
	/// Read through SceneLoader each time, so this loader shares its scene table.
	/// </summary>
	SceneInfoObject sceneInfo => SingletonMonoBehaviour<SceneLoader>.Instance.SceneInfo;
	string loadingLevel;
	/// <summary>
	/// Set by the retry button of the failure dialog and consumed by Update.
	/// </summary>
	ExecuteRequest retryRequest;
	[SerializeField]
	private string s3BucketName;
	[SerializeField]
	private int s3Timeout;

	//===============================================
	void Start()
	{
	}

	void Update()
	{
		if( retryRequest != null )
		{
			// Runs the whole request again, with its original scene list and callbacks.
			ExecuteAssetBundleUpdate(retryRequest);
		}
	}

	//===============================================
	public void ExecuteAssetBundleUpdate(Action onFinish = null)
	{
		// Runs the check now; retries reuse this same list rather than searching again.
		var infoList = FindScenesNeedUpdateAssetBundle();
		var request = new ExecuteRequest() {
			assetBundleInfos = infoList,
			needRetry = true,
			onFinish = onFinish
		};

		ExecuteAssetBundleUpdate(request);
	}

	// AssetBundle準備はここ
	// ローディングメッセージ表示
	// 必要に応じてAssetBundleダウンロード
	// 成功したらonFinishを、失敗したら確認画面を出す
	public void ExecuteAssetBundleUpdate(ExecuteRequest request)
	{
		// 計測用：確認
		AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL,
		                                   "ExecuteAssetBundleUpdate", "Checking", 0);
		
		// Cleared first so that a queued retry fires only once, not on every frame.
		retryRequest = null;

		if( request == null )
		{
			return;
		}

		var infoList = request.assetBundleInfos;
		var needRetry = request.needRetry;
		var onFinish = request.onFinish;

		// アップデートは要らなかった
		if( infoList == null || !(0 < infoList.Length) )
		{
			// With nothing to download, the request finishes at once without showing a dialog.
			if( onFinish != null )
			{
				onFinish();
			}
			return;
		}

		// 計測用：DL必要
		AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL,
		                                   "ExecuteAssetBundleUpdate", "NeedAssetBundle", 0);
		
		// アップデートを始めるよ
		DialogWindow.Show(String.Empty, "あたらしいデータに\nこうしんしています", null, DialogWindow.DialogType.Indicator, null);

		// The indicator dialog stays up until the result arrives; on success it is hidden before
		// onFinish runs.
		StartCoroutine(UpdateAssetBundle(infoList, (bool _result) => {

			// 成功時
			if( _result )
			{
				DialogWindow.Hide();
				if( onFinish != null )
				{
					onFinish();
				}

				// 計測用：成功
				AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL,
				                                   "OnUpdateAssetBundle", "Success", 0);
			}
			// 失敗時
			else
			{
				// With retry, onFinish is not called until a retried attempt succeeds.
				if (needRetry)
				{
					DialogWindow.Show("こうしんしっぱい", "つうしんじょうたいを\nかくにんしてください", new string[] { "もういちど" }, DialogWindow.DialogType.OK, (_) =>
					{
						retryRequest = request;
					});
				}
				else
				{
					DialogWindow.Show("こうしんしっぱい", "つうしんじょうたいを\nかくにんしてください", DialogWindow.DefaultOkButtonLabels, DialogWindow.DialogType.OK, (_) =>
					{
						if (onFinish != null)
						{
							onFinish();
						}
					});
				}
				// 計測用：失敗
				AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL,
				                                   "OnUpdateAssetBundle", "Failure", 1);
			}
		}));
	}

	//更新が必要なアセットバンドルを検索
	SceneInfo[] FindScenesNeedUpdateAssetBundle()
	{
		List<SceneInfo> findedList = new List<SceneInfo>();

		// With bundles turned off globally, nothing ever needs updating.
		if( !sceneInfo.useAssetBundle )
		{
			return findedList.ToArray();
		}

		foreach( var info in sceneInfo.sceneInfoList )
		{
			// Only bundle scenes are checked; each pack type maps to the store goods list shifted
			// by one, so Pack_1 reads goods entry 0 and Pack_2 reads entry 1.
			if( info.isAssetBundle != true ) continue;

			//Indexの調整
			int contentPackIndex = (int)(info.contentPackType - 1);

			//コンテンツの購入情報
			var storeGood = IAPManager.Instance.StoreAssets.GetGoods()[contentPackIndex];

			//購入してなければ、ダウンロード不要
			if(!IAPManager.Instance.IsPurchased(storeGood.ItemId))
			{
				continue;
			}

			//ダウンロード済みかチェック
			if( !File.Exists(info.assetBundlePersistentPath) )
			{
				// Only the exact versioned file name counts, so a bundle with a new
				// assetBundleVersion is downloaded again.
				findedList.Add(info);
			}
		}

		return findedList.ToArray();
	}

	//アセットバンドルのダウンロード
	IEnumerator UpdateAssetBundle(SceneInfo[] assetBundleInfos, Action<bool> onResult)
	{
		// バンドルの評価
		foreach( var info in assetBundleInfos )
		{
			string dstPath = info.assetBundlePersistentPath;
			string dstDir = Path.GetDirectoryName(dstPath);
			Directory.CreateDirectory(dstDir);
			// Other files that share the versionless prefix are other versions of the same scene;
			// e.g. target forest-android-1.0.0 removes forest-android-0.9.0 but keeps itself.
			var findPaths = Directory.GetFiles(dstDir)
								.Where(_path => _path != info.assetBundlePersistentPath &&
									Path.GetFileName(_path).StartsWith(info.assetBundleNameWithoutVersion))
								.ToArray();
			if( findPaths != null && findPaths.Length > 0 )
			{
				// バージョン違いのアセットバンドルがあったらまずそれを削除する
				foreach (var p in findPaths)
				{
					if (File.Exists(p))
						File.Delete(p);
				}
			}
		}

		// バンドルのコピー
		bool downloadResult = false;
		foreach( var info in assetBundleInfos )
		{
			// Downloads run one after another, and each result overwrites downloadResult, so after
			// the loop it is false only if a download failed and stopped the loop.
			yield return StartCoroutine(DownloadAssetBundle(info, (_result) =>
			{
				downloadResult = _result;
			}));

			if( !downloadResult )
			{
				break;
			}
		}

		if( onResult != null )
		{
			onResult(downloadResult);
		}
	}

	IEnumerator DownloadAssetBundle(SceneInfo info, Action<bool> onSingleResult)
	{
		bool result = false;
		string dstPath = info.assetBundlePersistentPath;
		// Bundled builds copy from streaming assets; other builds fetch the same file name from S3
		// under AssetBundle/Android/.
		if( sceneInfo.isAssetBundleIncluded )
		{
			// アプリ同梱ファイルの場合
			string srcUrl = info.assetBundleStreamingUrl;
			Debug.LogFormat("Start copy from {0} to {1}", srcUrl, dstPath);
			WWW www = new WWW(srcUrl);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogErrorFormat("Error occured : {0}", www.error);
			}
			else
			{
				// Creates the AssetBundles folder if it does not exist yet.
				Directory.CreateDirectory(Path.GetDirectoryName(dstPath));
				File.WriteAllBytes(dstPath, www.bytes);
				result = true;
			}
			www.Dispose();
		}
		else
		{
			// 無同梱ビルドの場合
			bool isDone = false;
			string srcUrl = info.assetBundleS3StreamingPath;
			// 計測用:S3からのリクエスト
			AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL,
			                                   "DownloadFromS3Request", srcUrl, 0);
			// The bucket name and timeout come from serialized fields set in the scene.
			var s3 = AWSHelper.AWSManager.Instance.createS3(s3BucketName, s3Timeout);
			s3.DownloadAndSave(srcUrl, dstPath,
			(AWSHelper.S3.DownloadAndSaveResult s3result) => {

				// 計測用：S3からの結果
				AnalyticsManager.Instance.LogEvent(GameManager.PURCHASE_CATEGORY_LABEL,
				                                   "OnDownloadFromS3Request", srcUrl, (int)s3result);

				if (s3result == AWSHelper.S3.DownloadAndSaveResult.Success)
				{
					result = true;
					isDone = true;
				}
				else
				{
					result = false;
					isDone = true;
				}
			});

			// Polls once per frame until the S3 callback marks the transfer finished, so the
			// coroutine returns only after the asynchronous download ends.
			while( !isDone )
			{
				yield return null;
			}
		}

		if( onSingleResult != null )
		{
			onSingleResult(result);
		}
	}

	//AssetBundleをアンロード
	public void UnloadAssetBundle()
	{
		if( assetBundle != null )
		{
			Debug.Log("Unload unused bundle");

			// Unload(false) drops the bundle's data but keeps objects already loaded from it.
			assetBundle.Unload(false);
			assetBundle = null;

			GC.Collect();
		}
	}

	//===============================================
	public void LoadLevelAsync(SceneInfo sceneInfo, SceneLoader.AssetBundleLoadInfo loadInfo)
	{
		StartCoroutine(LoadLevelAsyncCoroutine(sceneInfo, loadInfo));
	}

	IEnumerator LoadLevelAsyncCoroutine(SceneInfo sceneInfo, SceneLoader.AssetBundleLoadInfo loadInfo)
	{
		// パス
		string assetBundleName = sceneInfo.assetBundleName;
		// Reads the bundle that the update step saved under persistent storage.
		string url = sceneInfo.assetBundlePersistentUrl;

		// アンロード
		UnloadAssetBundle();

		// アセットバンドルのロード
		float startTime = Time.fixedTime;
		Debug.LogFormat("Start loading AssetBundle from {0}", url);
		using (WWW www = WWW.LoadFromCacheOrDownload(url, 1))
		{
			yield return www;
			assetBundle = www.assetBundle;
		}
		Debug.LogFormat("Loaded AssetBundle {0} : {1}s", assetBundleName, (Time.fixedTime - startTime).ToString());

		// 非同期レベルロード
		startTime = Time.fixedTime;
		loadInfo.operation = Application.LoadLevelAsync(sceneInfo.levelName);
		// Activation is held while SceneLoader.Update counts the duration down, so the scene does
		// not appear before that time has passed.
		if( 0f < loadInfo.duration )
		{
			loadInfo.operation.allowSceneActivation = false;
			while( 0f < loadInfo.duration )
			{
				yield return null;
			}
			loadInfo.operation.allowSceneActivation = true;
		}

		yield return loadInfo.operation;
		Debug.LogFormat("Loaded Level {0} : {1}s", sceneInfo, (Time.fixedTime - startTime).ToString());
		// Marks the load info done; SceneLoader.Update then raises completion.
		loadInfo.SetDone();
	}
}
