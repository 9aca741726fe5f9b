/*
 * Scrolls scenery sideways by the heading's x offset each frame, adding up over time, and lowers
 * it as the plane climbs.
 */
using UnityEngine;

public class PilotEnvBehaviour : MonoBehaviour {
	private PilotStateManager psm;

	private float defaultHeight;

	[SerializeField]
	private float rate = 0.005f;

	void Start () {
		psm = FindObjectOfType<PilotStateManager> ();
		defaultHeight = transform.localPosition.y;
	}
	
	void Update () {
		var x = transform.localPosition.x - psm.dirCenter.x * rate;
		transform.localPosition = new Vector3 (x, defaultHeight - psm.planeHeight, 0);
	}
}
