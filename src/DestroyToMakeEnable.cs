/*
 * Hides tgtObject while this component exists and shows it again when the component is destroyed;
 * a null target is skipped.
 */
using UnityEngine;

public class DestroyToMakeEnable : MonoBehaviour {
	public GameObject tgtObject;

	// Use this for initialization
	void Awake () {
		if (tgtObject != null) {
			tgtObject.SetActive (false);
		}
	}
	
	void OnDestroy () {
		if (tgtObject != null) {
			tgtObject.SetActive (true);
		}
	}
}
