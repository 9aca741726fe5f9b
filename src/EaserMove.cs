/*
 * Eases this transform's world position from where it stands to tgtPos over duration seconds,
 * using the curve in _ease. EaseMove stops and restarts the coroutine by name, so a new move
 * replaces one that is running and starts from the current position. isMoving stays true until the
 * move ends or Stop is called.
 */
using UnityEngine;
using System.Collections;

public class EaserMove : MonoBehaviour {
	[SerializeField]
	public EaserEase _ease;
	protected float _t;
	public Vector3 tgtPos;
	protected Vector3 prevPos;
	public bool moveOnAwake;
	[System.NonSerialized]
	public bool isMoving;
	public float duration = 1.0f;
	[SerializeField] private Vector3 noise = Vector3.zero;

	// Use this for initialization
	void Start () {
		if (moveOnAwake) {
			EaseMove ();
		}
	}
	public void EaseMove(){
		this.StopCoroutine ("ease_cr");
		isMoving = true;
		this.StartCoroutine ("ease_cr");
	}
	public void EaseMove(Vector3 pos){
		tgtPos = pos;
		EaseMove ();
	}
	protected IEnumerator ease_cr(){
		prevPos = this.transform.position;
		_t = 0f;
		while (_t <= 1f) {
			// tgtPos is read on each frame, so changing it during a move redirects the move.
			this.transform.position = Easer.EaseVector3 (_ease, prevPos, tgtPos, _t);
			// _t is clamped to exactly 1 below, so the last frame lands on tgtPos and exits before
			// any noise.
			if (_t == 1f) {
				break;
			}
			if (noise != Vector3.zero) {
				this.transform.position += new Vector3 (Random.Range (-noise.x, noise.x), Random.Range (-noise.y, noise.y), 0);
			}
			_t += Time.deltaTime / duration;
			if (_t > 1f) {
				_t = 1f;
			}
			yield return new WaitForEndOfFrame ();
		}
		isMoving = false;
	}
	public void Stop(){
		this.StopCoroutine ("ease_cr");
		isMoving = false;
	}
}
