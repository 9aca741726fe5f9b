/*
 * Parabolic move done in localPosition. The lift, up times amp times sin(π·_t), is also in parent
 * space, e.g. amp 2 at _t 0.5 adds 2 to local y.
 */
using UnityEngine;
using System.Collections;

public class EaserMoveParabolaLocal : EaserMove {
	public float amp;
	float _t2;

	protected new IEnumerator ease_cr(){
		prevPos = this.transform.localPosition;
		_t = 0f;
		while (_t <= 1f) {
			_t2 = Easer.Ease (_ease, 0f, 1f, _t);
			this.transform.localPosition = prevPos * (1f - _t2) + (tgtPos * _t2 + Vector3.up * amp * Mathf.Sin (Mathf.PI * _t));
			if (_t == 1f) {
				break;
			}
			_t += Time.deltaTime / duration;
			if (_t > 1f) {
				_t = 1f;
			}
			yield return new WaitForEndOfFrame ();
		}
		isMoving = false;
	}
}
