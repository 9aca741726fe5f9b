/*
 * Moves an eye toward the first touch, keeping it on an ellipse with radii eyeRadius around its
 * starting local position. Update runs a state machine: on a new touch it eases quickly toward the
 * touch, follows while the touch is held, and on release eases back with an overshoot. It drives
 * the EaserMove component through duration, _ease, tgtPos and isMoving.
 */
using UnityEngine;
[RequireComponent(typeof(EaserMoveLocal))]
public class Eyemover : MonoBehaviour {
	public Vector2 eyeRadius;
	Vector2 defPos;
	EaserMove em;

	enum EyeTouchState{
		Begin,
		Stay,
		Exit,
		Nothing,
	}
	EyeTouchState state;
	// Use this for initialization
	void Start () {
		defPos = this.transform.localPosition;
		em = this.GetComponent<EaserMove> ();
		state = EyeTouchState.Nothing;
	}
	
	// Update is called once per frame
	void Update () {
		switch (state) {
		case EyeTouchState.Nothing:
			if (IsTouchExist ()) {
				state = EyeTouchState.Begin;
			}
			break;
		case EyeTouchState.Begin:
			em.duration = 0.1f;
			em._ease = EaserEase.OutSine;
			em.EaseMove(EyePos());
			em.isMoving = true;
			state = EyeTouchState.Stay;
			break;
		case EyeTouchState.Stay:
			if (!IsTouchExist ()) {
				state = EyeTouchState.Exit;
			} else {
				if (!em.isMoving) {
					this.transform.localPosition = EyePos ();
				} else {
					// While the ease runs, retargeting tgtPos steers the move in progress; after
					// it ends the position is set directly.
					em.tgtPos = EyePos ();
				}
			}
			break;
		case EyeTouchState.Exit:
			em.duration = 0.3f;
			em._ease = EaserEase.OutBack;
			em.EaseMove (defPos);
			state = EyeTouchState.Nothing;
			break;
		}
	}
	Vector2 EyePos(){
		Vector2 touchPos = Camera.main.ScreenToWorldPoint (TouchPosition ());
		Vector2 toTouch = touchPos - (Vector2)(this.transform.parent ? this.transform.parent.TransformPoint (defPos) : (Vector3)defPos);
		// Only the direction to the touch is used, so the eye stays on the ellipse edge, e.g. a
		// touch straight to the right gives defPos plus (eyeRadius.x, 0).
		float angle = Mathf.Atan2 (toTouch.y, toTouch.x);
		return defPos + new Vector2(Mathf.Cos(angle) * eyeRadius.x, Mathf.Sin(angle) * eyeRadius.y);
	}
	bool IsTouchExist(){
		return Input.touchCount > 0;
	}
	Vector3 TouchPosition(){
		return Input.touches [0].position;
	}
}
