/*
 * Runs the same easing loop as EaserMove, but on localPosition, so tgtPos is in parent space, and
 * it adds no noise.
 */
using UnityEngine;
using System.Collections;

public class EaserMoveLocal : EaserMove {

	protected new IEnumerator ease_cr(){
		prevPos = this.transform.localPosition;
		_t = 0f;
		while (_t <= 1f) {
			this.transform.localPosition = Easer.EaseVector3 (_ease, prevPos, tgtPos, _t);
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
