/*
 * A crowd member in the photo scene that acts only during SHOOTING. It switches to smile pose 1 or
 * 2 and plays a laugh voice when touched, when dragged over, or with a 1 percent chance each
 * frame. Once a smile has lasted over 3 s, each frame ends it with a 10 percent chance, returning
 * to pose 0 and clearing isSmile, which CameramanMain reads to judge shots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public class CameramanMob : TSBehaviour {

	const float SMILE_END_SECONDS = 3.0f;
	const float SMILE_AUTO_RANDOM_RATE = 0.01f;
	CameramanMain main;
	private List<SpriteRenderer> _childSpList;
	private List<SpriteRenderer> childSpList{
		get{ 
			if (_childSpList == null) {
				// Built lazily because CameramanMain calls SetSortingOrder right after
				// Instantiate, before Start runs.
				_childSpList = GetComponentsInChildren<SpriteRenderer> ().ToList ();
			}
			return _childSpList;
		}
	}
	ActiveObjectSelector aos;
	public bool isSmile{
		private set;
		get;
	}
	float smileContinuousSeconds;
	[SerializeField] AudioClip[] laughNA;
	float smileRate = 0.1f;
	float normalRate = 0.1f;
	AudioHandle handle;

	// Use this for initialization
	void Start () {
		main = FindObjectOfType<CameramanMain> ();
		aos = GetComponent<ActiveObjectSelector> ();
		isSmile = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (main.state == CameramanMain.SceneState.SHOOTING) {
			if (isSmile) {
				UpdateForEndSmile ();
			} else {
				UpdateForSmileAuto ();
			}
		}
	}

	void UpdateForEndSmile(){
		smileContinuousSeconds += Time.deltaTime;
		if (smileContinuousSeconds > SMILE_END_SECONDS) {
			bool isEnd = Random.value < smileRate;
			if (isEnd) {
				SelectPose (0);
				isSmile = false;
				// The timer is reset only here, when a smile ends.
				smileContinuousSeconds = 0;
			}
		}
	}

	void UpdateForSmileAuto(){
		if (Random.Range (0.0f, 1.0f) < SMILE_AUTO_RANDOM_RATE) {
			Smile ();
		}
	}

	protected override void OnTouchBegan (PointerEventData eventData)
	{
		Smile ();
	}

	protected override void OnTouchEnter (PointerEventData eventData)
	{
		Smile ();
	}
		
	void Smile () {
		if (main.state != CameramanMain.SceneState.SHOOTING) {
			return;
		}

		// The int overload of Random.Range excludes the upper bound, so this picks 1 or 2.
		SelectPose (Random.Range (1, 3));
		isSmile = true;
		handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE (laughNA, handle);
	}

	public void SelectPose(int index){
		aos.SelectObjectByIndex (index);
	}

	public void SetSortingOrder(int order){
		foreach(SpriteRenderer cSp in childSpList){
			cSp.sortingOrder = order;
		}
	}
}
