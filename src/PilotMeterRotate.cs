using UnityEngine;

public class PilotMeterRotate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// About 5% of frames ease the needle to a random angle within ±120 degrees.
		if (Random.value < 0.05f) {
			GetComponent<EaserRotate> ().EaseRotate ( new Vector3( 0, 0, Random.Range(-30*4f, 30*4f)) );
		}
	}
}
