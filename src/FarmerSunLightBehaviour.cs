/*
 * Plays a one-shot sun-light effect: on Start it records the scale and runs the alpha and scale
 * easers over the same animDuration. It destroys itself once the alpha ease has stopped.
 */
using UnityEngine;

public class FarmerSunLightBehaviour : MonoBehaviour {

	private EaserScale eScale;
	private EaserAlpha eAlpha;
	public float animDuration;
	public Vector3 defScale;
	// Use this for initialization
	void Start () {
		defScale = transform.localScale;
		eScale = GetComponent<EaserScale>();
		eAlpha = GetComponent<EaserAlpha>();
		eScale.duration = animDuration;
		eAlpha.duration = animDuration;
		eAlpha.EaseAlpha();
		eScale.EaseScale();
	}
	
	// Update is called once per frame
	void Update () {
		if (!eAlpha.isMoving)
		{
			Destroy(gameObject);
		}
	}
}
