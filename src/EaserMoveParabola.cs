/*
 * Blends toward tgtPos by the eased value and adds an upward arc of height amp. The arc uses raw
 * _t, so it is 0 at both ends and equals amp at _t 0.5.
 */
using UnityEngine;
using System.Collections;

public class EaserMoveParabola : EaserMove {
	public float amp;
	float _t2;

	protected new IEnumerator ease_cr(){
		prevPos = this.transform.position;
		_t = 0f;
		while (_t <= 1f) {
			_t2 = Easer.Ease (_ease, 0f, 1f, _t);
			this.transform.position = prevPos * (1f - _t2) + (tgtPos * _t2 + Vector3.up * amp * Mathf.Sin (Mathf.PI * _t));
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
