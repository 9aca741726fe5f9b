/*
 * Pulling the rope to its Y limit during SELECT asks the state manager for fitting once per grab.
 * The request flag clears on release, so the next pull can ask again.
 */
using UnityEngine;

public class BoutiqueCurtainRope : MonoBehaviour {
	BoutiqueStateManager sm;
	TSDragableLimited tsdl;

	bool fittingRequested = false;
	// Use this for initialization
	void Start () {
		sm = FindObjectOfType<BoutiqueStateManager>();
		tsdl = GetComponent<TSDragableLimited>();
	}
	
	// Update is called once per frame
	void Update () {
		if (sm.state == BoutiqueStateManager.SceneState.SELECT && tsdl.isLimitY && !fittingRequested) {
			sm.EnterStateFitting();
			fittingRequested = true;
		}
		if (!tsdl.isGrabbed && fittingRequested) {
			fittingRequested = false;
		}
	}
}
