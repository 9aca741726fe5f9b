/*
 * Destroys its GameObject once its renderer becomes invisible to all cameras.
 */
using UnityEngine;

public class StageOutAndDestory : MonoBehaviour {

	void OnBecameInvisible() {
		Destroy( this.gameObject );
	}
}
