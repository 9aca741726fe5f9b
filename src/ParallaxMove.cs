/*
 * Shifts this transform by moveRate times moveTgt's movement each frame. Activate(false) freezes
 * it, and reactivating resets prevTgtPos so that movement made during the pause is skipped.
 */
using UnityEngine;

public class ParallaxMove : MonoBehaviour {

	public Transform moveTgt;
	Vector3 prevTgtPos;
	public float moveRate = 1.0f;
	private bool isActive = true;
	// Use this for initialization
	void Start () {
		prevTgtPos = moveTgt.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (isActive) {
			transform.position += (moveTgt.position - prevTgtPos) * moveRate;
			prevTgtPos = moveTgt.position;
		}
	}
	public void Activate(bool active){
		if (active && !isActive) {
			prevTgtPos = moveTgt.position;
		}
		isActive = active;
	}
}
