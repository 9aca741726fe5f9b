using UnityEngine;
using System.Collections;

/// <summary>
/// Eases eulerAngles from what they are now to tgtRot (degrees) over duration seconds. The angles are
/// blended linearly, so a target 720 away spins two whole turns.
/// </summary>
public class EaserRotate : MonoBehaviour {
	[SerializeField]
	public EaserEase _ease;
	protected float _t;
	public Vector3 tgtRot;
	protected Vector3 prevRot;
	[System.NonSerialized]
	public bool isRotating;
	public float duration = 1.0f;

	public void EaseRotate(){
		this.StopCoroutine ("ease_cr");
		isRotating = true;
		this.StartCoroutine ("ease_cr");
	}
	public void EaseRotate(Vector3 rot){
		tgtRot = rot;
		EaseRotate ();
	}
	protected IEnumerator ease_cr(){
		prevRot = this.transform.eulerAngles;
		_t = 0f;
		while (_t <= 1f) {
			this.transform.eulerAngles = Easer.EaseVector3 (_ease, prevRot, tgtRot, _t);
			if (_t == 1f) {
				break;
			}
			_t += Time.deltaTime / duration;
			if (_t > 1f) {
				_t = 1f;
			}
			yield return new WaitForEndOfFrame ();
		}
		isRotating = false;
	}
}
