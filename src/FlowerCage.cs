/*
 * Swings this object in time with the band's loop progress, and when swinging is re-enabled it
 * turns the cage body's height offset into a new playback pitch.
 */
using UnityEngine;

public class FlowerCage : MonoBehaviour {

	protected FlowerStateManager fsm;
	[SerializeField] Transform cageBody;
	float cageDefLength = 0f;
	[SerializeField] float amp = 15f;
	bool isSwing = true;

	// Use this for initialization
	void Start () {
		fsm = FindObjectOfType<FlowerStateManager>();
		cageDefLength = cageBody.localPosition.y;
	}
	
	// Update is called once per frame
	void Update () {
		if(isSwing) {
			// Progress runs 0 to 0.999 per loop, so 16π gives eight full swings per loop.
			float phase = fsm.GetBandProgress() * 16f * Mathf.PI;
			
			float ang = amp * Mathf.Sin(phase);
			transform.rotation = Quaternion.Euler(0f,0f,ang);
		}
	}

	public void SetSwing(bool swing) {
		//for manualy play
		isSwing = swing;
		if(swing) {
			float lift = cageBody.localPosition.y - cageDefLength;
			// Raising counts half and lowering a quarter: a lift of 0.4 gives pitch 1.2, a drop of
			// 0.4 gives 0.9.
			lift = lift >= 0f? lift * 0.5f : lift * 0.25f;
			float pitch = 1f + lift;
			fsm.ChangePitch(pitch);
		}
	}

}
