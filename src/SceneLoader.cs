/*
 * Single persistent scene loader that tracks one load at a time in currentLoad. A load starts
 * either through Unity's async level load or through AssetBundleSceneLoader for bundle scenes.
 * Update counts down the activation delay. Once the load reports done, it calls the request
 * callback, refreshes currentLevel and raises OnLoadComplete. OnLoadStart fires before loading
 * begins.
 */
using UnityEngine;
using System;

public class SceneLoader : SingletonMonoBehaviour<SceneLoader>
{
	//===============================================
	public enum RequestResult
	{
		Success,
		AlreadyLoading,
		InvalidRequest,
	}

	public enum LoadResult
	{
		Success,
	}

	public struct Level
	{
		public string name;
		public int index;
	}

	public class LoadRequest
	{
		public Level level;
		public Action<Level, LoadResult> onLoad;
		public float duration;
	}

	public class LoadInfo
	{
		public Level level;
		public Action<Level, LoadResult> onLoad;
		public float duration;

		public AsyncOperation operation;

		public virtual bool IsDone
		{
			// While activation is held, Unity's operation stays not done, so completion waits for
			// the delay.
			get { return operation == null || operation.isDone; }
		}
	}

	public class AssetBundleLoadInfo : LoadInfo
	{
		bool done = false;

		public void SetDone()
		{
			this.done = true;
		}

		/// <summary>
		/// Uses its own flag because operation is set only after the bundle finishes loading, and
		/// the base rule would treat a null operation as done at once.
		/// </summary>
		public override bool IsDone
		{
			get { return done; }
		}
	}

	[System.Serializable]
	public class SceneEvent : UnityEngine.Events.UnityEvent<Level>
	{}

	//===============================================
	public Level currentLevel { get; private set; }
	public Level prevLevel { get; private set; }
	private LoadInfo currentLoad;

	[SerializeField]
	private SceneInfoObject sceneInfoObj;

	public SceneInfoObject SceneInfo
	{
		get { return sceneInfoObj; }
	}

	[SerializeField]
	private SceneEvent onLoadStart;
	[SerializeField]
	private SceneEvent onLoadComplete;

	public SceneEvent OnLoadStart
	{
		get { return onLoadStart; }
	}

	public SceneEvent OnLoadComplete
	{
		get { return onLoadComplete; }
	}

	private AssetBundleSceneLoader assetBundleLoader;

	//===============================================
	protected override void Awake()
	{
		// Instances after the first are destroyed, so only one survives scene changes.
		if( CheckInstance() )
		{
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	void Start()
	{
		// 初期値
		currentLevel = new Level()
		{
			index = Application.loadedLevel,
			name = Application.loadedLevelName,
		};

		assetBundleLoader = AssetBundleSceneLoader.Instance;
	}

	void Update()
	{
		// Example: with 0.5 and steady 0.1 s frames, duration reaches zero or below after about
		// five frames, and activation is then allowed.
		if( currentLoad != null && 0 < currentLoad.duration )
		{
			currentLoad.duration -= Time.deltaTime;

			if( currentLoad.duration <= 0 && currentLoad.operation != null )
			{
				currentLoad.operation.allowSceneActivation = true;
			}
		}

		if( currentLoad != null && currentLoad.IsDone )
		{
			if( currentLoad.onLoad != null )
			{
				currentLoad.onLoad(currentLoad.level, LoadResult.Success);
			}

			// Read from Unity rather than from the request, so a load requested by index still
			// gets its real name.
			currentLevel = new Level()
			{
				index = Application.loadedLevel,
				name = Application.loadedLevelName,
			};

			onLoadComplete.Invoke(currentLoad.level);

			// Cleared last, so a new load requested from an OnLoadComplete listener is still
			// refused as AlreadyLoading.
			currentLoad = null;
		}
	}

	public RequestResult LoadLevelAsync(string levelName, Action<Level, LoadResult> onLoad = null)
	{
		// By-name loads carry index 0 and by-index loads carry a null name; the name wins when
		// present.
		return LoadLevelAsync(levelName, 0, onLoad);
	}

	public RequestResult LoadLevelAsync(int levelIndex, Action<Level, LoadResult> onLoad = null)
	{
		return LoadLevelAsync(null, levelIndex, onLoad);
	}

	RequestResult LoadLevelAsync(string levelName, int levelIndex, Action<Level, LoadResult> onLoad = null)
	{
		// 作成
		var request = new LoadRequest()
		{
			level = new Level() {
				name = levelName,
				index = levelIndex,
			},
			onLoad = onLoad,
		};

		return LoadLevelAsync(request);
	}

	public RequestResult LoadLevelAsync(LoadRequest request)
	{
		// 依頼不備
		if( request == null )
		{
			return RequestResult.InvalidRequest;
		}

		// 重複
		if( currentLoad != null )
		{
			return RequestResult.AlreadyLoading;
		}

		// アセットバンドルの検証
		var sceneInfo = sceneInfoObj.FindSceneInfo(request.level.name);
		bool isAssetBundle = sceneInfo != null ? sceneInfo.isAssetBundle : false;

		// 全体の設定でアセットバンドルを利用しない時は、未使用としておく
		if( !sceneInfoObj.useAssetBundle)
		{
			isAssetBundle = false;
		}

		// ロード開始
		currentLoad = isAssetBundle ? new AssetBundleLoadInfo() : new LoadInfo();
		currentLoad.level = new Level()
		{
			name = request.level.name,
			index = request.level.index,
		};
		currentLoad.onLoad = request.onLoad;
		currentLoad.duration = request.duration;

		// Listeners run synchronously, before prevLevel is updated and before the load starts.
		onLoadStart.Invoke(currentLoad.level);

		// 前回のレベルを保存しておく
		prevLevel = currentLevel;

		if( isAssetBundle )
		{
			// The cast holds because currentLoad was created as AssetBundleLoadInfo in this
			// branch.
			assetBundleLoader.LoadLevelAsync(sceneInfo, (AssetBundleLoadInfo)currentLoad);
		}
		else
		{
			// ロード
			if(string.IsNullOrEmpty(currentLoad.level.name))
			{
				currentLoad.operation = Application.LoadLevelAsync(currentLoad.level.index);
			}
			else
			{
				currentLoad.operation = Application.LoadLevelAsync(currentLoad.level.name);
			}

			// 不自由状態にしておく
			if( 0 < currentLoad.duration )
			{
				// Holds activation until Update's countdown ends.
				currentLoad.operation.allowSceneActivation = false;
			}
		}

		return RequestResult.Success;
	}
}
