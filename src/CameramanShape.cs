/*
 * The photographer: a touch during SHOOTING takes a shot. The shot asks CameramanMain for the
 * result, which moves that scene on, and spawns a picture marked SUCCESS or FAIL, a flash that
 * lasts 1 s and the shutter sound. One second later, SetShapePose shows pose 1 with the success
 * sounds or pose 2 with the fail voice. While SHOOTING, Update returns to pose 0 once 3 s have
 * passed since the last shot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class CameramanShape : TSBehaviour {

	CameramanMain main;
	ActiveObjectSelector aos;
	[SerializeField] GameObject flashPrefab;
	[SerializeField] GameObject picturePrefab;
	float shootTime;
	[SerializeField] AudioClip[] successNA;
	[SerializeField] AudioClip[] failNA;
	[SerializeField] AudioClip shutterSE;
	[SerializeField] AudioClip successSE;

	// Use this for initialization
	void Start () {
		main = FindObjectOfType<CameramanMain> ();
		aos = GetComponent<ActiveObjectSelector> ();
	}

	// Update is called once per frame
	void Update () {
		if (main.state == CameramanMain.SceneState.SHOOTING && aos.curObjIndex != 0) {
			// shootTime is set by Shoot, and this condition is true once more than 3 s have gone
			// by.
			if (shootTime < Time.time - 3.0f) {
				aos.SelectObjectByIndex (0);
			}
		}
	} 

	public void Reset(){
		aos.SelectObjectByIndex (0);
	}

	protected override void OnTouchBegan (PointerEventData eventData)
	{
		Shoot ();
	}

	void Shoot(){
		if (main.state != CameramanMain.SceneState.SHOOTING) {
			return;
		}

		// 全員笑顔かどうか判定
		bool isSuccess = main.ShootResultCheck ();

		// 写真を生成する
		var picture = Instantiate (picturePrefab);
		if (isSuccess) {
			picture.GetComponent<CameramanPicture> ().pictureState = CameramanPicture.PictureState.SUCCESS;
			aos.SelectObjectByIndex (0);
			// The string overloads of StopCoroutine and StartCoroutine pair up, so a reaction
			// still waiting from an earlier shot is cancelled and only the latest one plays.
			StopCoroutine ("SetShapePose");
			StartCoroutine ("SetShapePose", true);
		} else {
			picture.GetComponent<CameramanPicture> ().pictureState = CameramanPicture.PictureState.FAIL;
			aos.SelectObjectByIndex (0);
			StopCoroutine ("SetShapePose");
			StartCoroutine ("SetShapePose", false);
		}

		var flash = Instantiate (flashPrefab);
		Destroy (flash, 1.0f);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (shutterSE);
		shootTime = Time.time;
	}

	public IEnumerator SetShapePose(bool isSuccess){
		yield return new WaitForSeconds (1);
		
		if (isSuccess) {
			aos.SelectObjectByIndex (1);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (successNA);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (successSE);
		} else {
			aos.SelectObjectByIndex (2);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (failNA);
		}
	}
}
