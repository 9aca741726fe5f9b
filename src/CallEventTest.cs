using UnityEngine;
using System.Collections;

public class CallEventTest : MonoBehaviour {

	public float time;

	// Use this for initialization
	IEnumerator Start () {
		// Counts down the Inspector time one frame at a time before firing.
		while( this.time > 0f ){
			this.time -= Time.deltaTime;
			yield return null;
		}

		// Fires every registered touch-end event at once.
		TSCallEvent.ExecuteAll(TSEventType.TouchEnd);
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
}
