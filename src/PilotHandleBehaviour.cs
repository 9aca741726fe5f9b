/*
 * Copies the handle's drag-threshold state into the manager's isUncontroll. It calls SpeedChange
 * and plays one of two random voices only on frames where that state flips.
 */
using UnityEngine;

public class PilotHandleBehaviour : MonoBehaviour {

	private PilotStateManager sm;

	private TSDragableThreshold tsdt;

	private bool prevUncontroll;

	// Use this for initialization
	void Start () {
		this.sm = FindObjectOfType<PilotStateManager> ();
		this.tsdt = GetComponent<TSDragableThreshold> ();
		this.prevUncontroll = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		this.sm.isUncontroll = this.tsdt.thresholdOver;
		// Comparing with the stored value limits SpeedChange to one call per change.
		if (this.sm.isUncontroll != this.prevUncontroll) {
			this.sm.SpeedChange (this.sm.isUncontroll);
			this.prevUncontroll = this.sm.isUncontroll;

			if( this.sm.isUncontroll ){
				var voice = Random.value > 0.5f ? "Pilot/_NA/uwa" : "Pilot/_NA/yamete";
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ( voice );
			}

		}
	}
}
