/*
 * Runs the photo rounds on a timer. BEGIN waits 0.5 s, then SETTING spawns the mobs and after 1 s
 * captures renderCam into failMaterial before entering SHOOTING, where the chance sign is lit
 * whenever every mob smiles. A shot calls ShootResultCheck, which stores allSmile and enters
 * CHECK; CHECK at once chains either to RESULT, capturing successMaterial and adding a mob up to
 * MAX_MOB_NUM, or back to SHOOTING. RESULT lasts 4 s, then CHANGE destroys mobs and pictures and
 * re-enters SETTING. ChangeState resets elapsedSeconds, and its nested calls run each target
 * state's entry work immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CameramanMain : MonoBehaviour {
	
	const int MAX_MOB_NUM = 8;

    public enum SceneState{
        BEGIN = 0,
        SETTING,
        SHOOTING,
		CHECK,
        RESULT,
        CHANGE
    }
    public SceneState state;

	private CameramanShape shape;

    [System.Serializable]	public class MobRootList{
		public List<SpriteRenderer> mobRootList;
	}
	[SerializeField] List<CameramanMob> mobPrefabs;
	[SerializeField] List<MobRootList> mobRootLists;
	private List<CameramanMob> curMobList = new List<CameramanMob>();
	private float elapsedSeconds;
	private int curMobNum;
	private bool allSmile;
	[SerializeField] private AudioClip[] hintNA;
	[SerializeField] private GameObject chanceSign;
	[SerializeField] private Camera renderCam;
	public Material failMaterial;
	public Material successMaterial;

	// Use this for initialization
	void Start () {
		shape = FindObjectOfType<CameramanShape> ();
		// The first round has one mob.
		curMobNum = 1;
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false);
		SpriteActivator.SetActiveSprite (chanceSign, false);
	}
	
	// Update is called once per frame
	void Update () {
		switch (state) {
		case SceneState.BEGIN:
			if (elapsedSeconds > 0.5f) {
				ChangeState (SceneState.SETTING);
			}
			break;
		case SceneState.SETTING:
			if (elapsedSeconds > 1.0f) {
				RenderFailTexture ();
				ChangeState (SceneState.SHOOTING);
			}
			break;
		case SceneState.SHOOTING:
			SpriteActivator.SetActiveSprite (chanceSign, AllSmileCheck ());
			break;
		case SceneState.CHECK:
			break;
		case SceneState.RESULT:
			if (elapsedSeconds > 4.0f) {
				ChangeState (SceneState.CHANGE);
			}
			break;
		case SceneState.CHANGE:
			break;
		default:
			break;
		}

		// Time is added after the state checks, so the first Update after a ChangeState sees 0.
		elapsedSeconds += Time.deltaTime;
	}

    // シーンのステータスを変更する
    public void ChangeState(SceneState tgtState)
    {
        Debug.Log("ChangeState:" + tgtState);
        // シーンのStateを変更する
        state = tgtState;
        // 経過時間をリセットする
        elapsedSeconds = 0;

		switch (state) {
		case SceneState.BEGIN:
			break;
		case SceneState.SETTING:
			Setup ();
			break;
		case SceneState.SHOOTING:
			break;
		case SceneState.CHECK:
			if (allSmile) {
				RenderSuccessTexture ();
				// curMobNum is raised after ChangeState(RESULT) returns. RESULT's entry does not
				// use it, and the next Setup spawns the larger group.
				ChangeState (SceneState.RESULT);
				// 人数増加
				if (curMobNum < MAX_MOB_NUM) {
					curMobNum++;
				}
			} else {
				ChangeState (SceneState.SHOOTING);
			}
			break;
		case SceneState.RESULT:
			SpriteActivator.SetActiveSprite (chanceSign, false);
			break;
		case SceneState.CHANGE:
			// CHANGE never stays active: it clears the round and nests straight into SETTING,
			// which runs Setup.
			DestroyAllMob ();
			DestroyAllPicture ();
			ChangeState (SceneState.SETTING);
			break;
		default:
			break;
		}
		
    }

	void Setup () {
		for (int i = 0; i < curMobNum; i++) {
			var mob = Instantiate (mobPrefabs.GetRandomOne());
			// mobRootLists is indexed by group size. With curMobNum = 3, the mobs take roots 0 to
			// 2 of entry 2, so entry n - 1 needs at least n roots for every n up to MAX_MOB_NUM.
			SpriteRenderer root = mobRootLists [curMobNum - 1].mobRootList [i];
			mob.transform.position = root.transform.position;
			// This is called right after Instantiate, before the mob's Start has run.
			mob.SetSortingOrder (root.sortingOrder);
			curMobList.Add (mob);
		}
		shape.Reset ();
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (hintNA);
	}

	public bool AllSmileCheck(){
		foreach(var cMob in curMobList){
			if(!cMob.isSmile){
				return false;
			}
		}
		return true;
	}

	public bool ShootResultCheck(){
		
		// allSmile is stored before ChangeState so that the CHECK entry can read it.
		allSmile = AllSmileCheck ();

		Debug.Log("ResultCheck:"+allSmile);
		ChangeState (SceneState.CHECK);

		return allSmile;
	}

	void DestroyAllMob(){
		foreach(var cMob in curMobList){
			Destroy (cMob.gameObject);
		}
		curMobList.Clear ();
	}

	void DestroyAllPicture(){
		foreach(CameramanPicture picture in FindObjectsOfType<CameramanPicture> ()){
			Destroy (picture.gameObject);
		}
	}

	void RenderSuccessTexture(){
		// Each shot replaces the last one, which is freed.
		Destroy (successMaterial.mainTexture);
		successMaterial.SetTexture ("_MainTex",
			CameraTargetRenderTexture2Texture2D (renderCam));
	}

	void RenderFailTexture(){
		// Captured once as SHOOTING begins, so every failed picture in a round shows this same
		// image.
		Destroy (failMaterial.mainTexture);
		failMaterial.SetTexture ("_MainTex", 
			CameraTargetRenderTexture2Texture2D (renderCam));
	}

	Texture2D CameraTargetRenderTexture2Texture2D(Camera cam){
		Texture2D texture2d = new Texture2D (cam.targetTexture.width, cam.targetTexture.height);
		// ReadPixels copies from RenderTexture.active, so the camera's target is made active and
		// rendered first; Apply then uploads the pixels that were read.
		RenderTexture.active = cam.targetTexture;
		cam.Render ();
		texture2d.ReadPixels (new Rect (0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
		texture2d.Apply ();
		return texture2d;
	}
}
