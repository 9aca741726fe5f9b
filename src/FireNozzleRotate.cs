using UnityEngine;

public class FireNozzleRotate : MonoBehaviour {
	public WaterArchRenderer	wl;
	public float	tgtDegree;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		tgtDegree = wl.startAngle;
		// Rotates by the difference to the arc's start angle each frame, so the z rotation tracks
		// it.
		transform.Rotate (Vector3.forward, (wl.startAngle - transform.rotation.eulerAngles.z));
	}
}
