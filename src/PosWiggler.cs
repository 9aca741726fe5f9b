/*
 * Shakes the transform around the position captured by StartWiggle, with a coroutine tracing half
 * sine waves of amplitude amp. If ampDecrease is not 1, Update scales amp by it each frame and
 * stops the coroutine once amp's length falls to 0.1, leaving the transform where it is.
 * StopWiggle restores defPos.
 */
using UnityEngine;
using System.Collections;

public class PosWiggler : MonoBehaviour {
	Vector3 defPos;
	public Vector2 amp;
	public float freq;
	int graphNumber = 20;
	public float ampDecrease = 1.0f;
	void Update () {
		if (ampDecrease != 1.0f) {
			if (amp.sqrMagnitude > 0.01f) {
				amp = amp * ampDecrease;
			}
			else{
                base.StopCoroutine("wiggle");
			}
		}
	}
	
	public void StartWiggle(){
		defPos = transform.position;
        base.StartCoroutine("wiggle");
	}
	public void StopWiggle(){
        base.StopCoroutine("wiggle");
		transform.position = defPos;
	}
	IEnumerator wiggle(){
		while(true){
			// Each half wave starts at a random multiple of π, so sin(_t) goes from 0 back to 0,
			// while sin and cos of _t/20 slowly turn the direction of the offset.
			float def_t = Mathf.PI * UnityEngine.Random.Range (0, graphNumber);
			float _t = def_t;
			while (_t < def_t + Mathf.PI) {
				_t += Time.deltaTime * Mathf.PI * freq;
				Vector2 realAmp = amp * Mathf.Sin (_t);
				transform.position = defPos + new Vector3 (realAmp.x * Mathf.Sin (_t / graphNumber), realAmp.y * Mathf.Cos(_t/graphNumber),0);
				yield return new WaitForEndOfFrame ();
			}
		}
	}
}
