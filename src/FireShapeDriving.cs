/*
 * Shows and hides a sprite shape for riding the engine. Riding turns on its child sprite and aims
 * the scale snap at 1. Getting off stops the snap, runs the scale ease and hides the sprite after
 * that ease's duration.
 */
using UnityEngine;

public class FireShapeDriving : MonoBehaviour {
	public FireShapeDriving() {}

	public void ShapeRideEngine() {
		Appear ();

		GetComponent<TSScaleSnap> ().enabled = true;
		GetComponent<TSScaleSnap> ().tgtScale = 1;
	}
	public void ShapeGetOffEngine() {
		GetComponent<TSScaleSnap> ().enabled = false;
		GetComponent<EaserScale> ().EaseScale ();

		Invoke ("Disappear", GetComponent<EaserScale> ().duration);
	}

	private void Appear(){
		GetComponentInChildren<SpriteRenderer> ().enabled = true;
	}
	private void Disappear(){
		GetComponentInChildren<SpriteRenderer> ().enabled = false;
	}
}
