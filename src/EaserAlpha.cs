using UnityEngine;
using System.Collections;

/// <summary>
/// Eases the SpriteRenderer colour alpha from what it is now to tgtAlpha over duration seconds.
/// Alphas are percentages: 100 is opaque.
/// </summary>
public class EaserAlpha : MonoBehaviour {
	[SerializeField]
	public EaserEase _ease;
	protected float _t;
	public float tgtAlpha;
	protected float prevAlpha;
	[System.NonSerialized]
	public bool isMoving;
	public float duration = 1.0f;

	public void EaseAlpha(){
		this.StopCoroutine ("ease_cr");
		isMoving = true;
		this.StartCoroutine ("ease_cr");
	}
	public void EaseAlpha(float alpha){
		tgtAlpha = alpha;
		EaseAlpha ();
	}
	protected IEnumerator ease_cr(){
		SpriteRenderer sr = this.GetComponent<SpriteRenderer> ();
		prevAlpha = sr.color.a * 100f;
		_t = 0f;
		while (_t <= 1f) {
			Color c = sr.color;
			c.a = Easer.Ease (_ease, prevAlpha, tgtAlpha, _t) / 100f;
			sr.color = c;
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
