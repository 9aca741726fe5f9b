using UnityEngine;
using System.Collections;

/// <summary>
/// Eases localScale from what it is now to tgtScale over duration seconds, as EaserMove does.
/// </summary>
public class EaserScale : MonoBehaviour {
	[SerializeField]
	public EaserEase _ease;
	protected float _t;
	public Vector3 tgtScale = Vector3.one;
	protected Vector3 prevScale;
	[System.NonSerialized]
	public bool isMoving;
	public float duration = 1.0f;

	public void EaseScale(){
		this.StopCoroutine ("ease_cr");
		isMoving = true;
		this.StartCoroutine ("ease_cr");
	}
	public void EaseScale(Vector3 scale){
		tgtScale = scale;
		EaseScale ();
	}
	/// <summary>
	/// Eases to a uniform scale.
	/// </summary>
	public void EaseScaleWithTgt(float scale){
		EaseScale (Vector3.one * scale);
	}
	protected IEnumerator ease_cr(){
		prevScale = this.transform.localScale;
		_t = 0f;
		while (_t <= 1f) {
			this.transform.localScale = Easer.EaseVector3 (_ease, prevScale, tgtScale, _t);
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
