/*
 * A stove control for CookMain. Each touch during CookMain's SETTING state steps the fire SMALL,
 * MIDDLE, BIG and back to SMALL, writes 0.5, 1 or 2 into main.cookCountSpeedCoef, shows sprite 0,
 * 1 or 2 and plays the flame sound. The fire starts at SMALL, the enum's default, and main's value
 * is left alone until the first touch.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CookFire : TSBehaviour {

	public enum FireState{
		SMALL = 0,
		MIDDLE,
		BIG
	}

	public FireState fireState{
		private set;
		get;
	}
	ActiveObjectSelector aos;
	CookMain main;
	[SerializeField] AudioClip flameSE;

	// Use this for initialization
	void Start () {
		main = FindObjectOfType<CookMain> ();
		aos = GetComponent<ActiveObjectSelector> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	protected override void OnTouchBegan (PointerEventData eventData)
	{
		if (main.state == CookMain.SceneState.SETTING) {
			ChangeNextFireState ();
			SetCountSpeedFromFireState ();
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (flameSE);
		}
	}

	void ChangeNextFireState(){
		int stateCount = System.Enum.GetValues (typeof(FireState)).Length;
		// Wraps with modulo over the enum's value count. For example, BIG is 2, and (2 + 1) % 3 =
		// 0, which is SMALL.
		int nextIndex = ((int)fireState + 1) % stateCount;
		fireState = (FireState)nextIndex;
		Debug.Log ("Fire =" + fireState);
	}

	void SetCountSpeedFromFireState(){
		switch(fireState){
		case FireState.SMALL:
			main.cookCountSpeedCoef = 0.5f;
			aos.SelectObjectByIndex (0);
			break;
		case FireState.MIDDLE:
			main.cookCountSpeedCoef = 1.0f;
			aos.SelectObjectByIndex (1);
			break;
		case FireState.BIG:
			main.cookCountSpeedCoef = 2.0f;
			aos.SelectObjectByIndex (2);
			break;
		}
	}
}
