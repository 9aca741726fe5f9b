/*
 * Front end for scene changes that adds sound and an optional jingle overlay. Requests go to
 * SceneLoader with a short activation delay, and SceneLoader's start and complete events drive
 * analytics logging and the jingle.
 */
using UnityEngine;

public class CustomSceneLoader : SingletonMonoBehaviour<CustomSceneLoader>
{
	//===============================================
	public static string SCENEEVENT_CATEGORY_LABEL = "SceneEvent";

	//===============================================
	[SerializeField]
	private GameObject jinglePrefab;
	private GameObject jingle;
	private bool useJingle;

	//===============================================
	void Start()
	{
		SingletonMonoBehaviour<SceneLoader>.Instance.OnLoadStart.AddListener(OnLoadStart);
		SingletonMonoBehaviour<SceneLoader>.Instance.OnLoadComplete.AddListener(OnLoadComplete);
	}

	void Update()
	{
	}

	//===============================================
	public SceneLoader.RequestResult LoadLevelAsync(string levelName, bool useJingle)
	{
		// 読み込み中はリクエスト拒否
		if (jingle != null)
		{
			// A live jingle object marks a load in progress; without a jingle, SceneLoader's own
			// duplicate check still rejects overlapping loads.
			return SceneLoader.RequestResult.AlreadyLoading;
		}
		// Stored for OnLoadStart, which runs inside the SceneLoader call below.
		this.useJingle = useJingle;

		// A jingle holds scene activation for 0.5 s, a plain change for 0.1 s.
		var request = new SceneLoader.LoadRequest() {
			level = new SceneLoader.Level() {name = levelName},
			duration = (useJingle ? 0.5f : 0.1f)
		};

		return SingletonMonoBehaviour<SceneLoader>.Instance.LoadLevelAsync(request);
	}
	
	//===============================================
	void OnLoadStart(SceneLoader.Level level)
	{
		// シーン遷移を計測
		AnalyticsManager.Instance.LogScreen(level.name);

		// デイリーチェック
		var dailySceneInfo = DailyContentChecker.CheckAndGetDailySceneInfo();
		// Logs an extra event when the chosen scene is today's daily content.
		if (dailySceneInfo != null)
		{
			if (dailySceneInfo.levelName == level.name)
			{
				AnalyticsManager.Instance.LogEvent(SCENEEVENT_CATEGORY_LABEL,
				                                   "OnLoadStart", "Daily", 1);
				Debug.Log("Select daily content : " + level.name);
			}
		}

		// 効果音を全部止める
		SingletonMonoBehaviour<AudioManager>.Instance.StopAllSE();

		// ジングル再生
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("_Common/jingleA");
		// jingleA always plays, but the overlay is created only when asked for.
		if (useJingle)
			jingle = Instantiate(jinglePrefab);
	}

	void OnLoadComplete(SceneLoader.Level level)
	{
		// The second sound plays only when an overlay was shown.
		if(jingle != null)
		{
			jingle.GetComponent<JingleBehaviour>().OnLoad();
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("_Common/jingleB");
		}
	}
}
