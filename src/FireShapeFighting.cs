/*
 * A fire fighter figure that either holds the hand nozzle or rides the engine, switching the
 * shared water arc between two setups. Start hides it at zero scale at the other shape's position,
 * with its touch and snap parts off. ShapeGetOffEngine jumps it out to its start position and
 * turns those parts back on; ShapeRideEngine spins it back in and hides it. RideCheck mounts it
 * when it is near the ladder; otherwise it falls with growing gravity to its start height.
 * ChangeIsOnEngine sets the arc's origin, speed and width, the state manager's water power and
 * which nozzle follows the arc.
 */
using UnityEngine;
using System.Collections;

public class FireShapeFighting : MonoBehaviour {
	FireFighterStateManager sm;
	SequencialObjectController	soc;

	[SerializeField]
	protected GameObject anotherShape;

	protected bool isOnEngine;

	[SerializeField]
	Transform 	ladderTgt;

	/// <summary>
	/// Position at Start. It is both the landing height for falls and the get-off destination.
	/// </summary>
	protected Vector3 defPos;

	protected TSPositionSnap	posSnap;	//用途は立ち位置変更とかで

	[SerializeField]
	protected GameObject[]	waterStartNull;

	[SerializeField]
	protected FireNozzleRotate[]	nozzleList;
	[SerializeField]
	protected WaterArchRenderer	waterArchRenderer;
	[SerializeField]
	protected TSScaleSnap	nozzleScaleSnap;
	[SerializeField]
	protected EaserScale	nozzleEaserScale;
	[SerializeField]
	protected ParticleSystem	collideParticle;

	protected float settingGetOffTime;

	protected bool isFall;

	protected float gravityValue;

	void Start () {
		sm = GameObject.FindObjectOfType<FireFighterStateManager> ();
		soc = GetComponent<SequencialObjectController> ();

		posSnap = GetComponent<TSPositionSnap> ();

		defPos = transform.position;

		ChangeIsOnEngine (false);
		GetComponent<TSPositionSnap> ().enabled = false;
		GetComponent<TSElement> ().enabled = false;
		GetComponent<TSScaleSnap> ().enabled = false;
		// Starts hidden inside the other shape with zero x and y scale, so getting off grows it
		// out.
		transform.position = anotherShape.transform.position;
		transform.localScale = new Vector3 (0, 0, 1);
	}
	void Update(){
		if (isFall) {
			gravityValue += 0.2f;
			// After SetIsFall(true) the value starts at 1, so the scale runs 1.44, 1.96 and 2.56
			// on the next frames.
			GetComponent<Rigidbody2D>().gravityScale = gravityValue * gravityValue;

			// Reaching or passing the start height stops the body and clamps y there, so it never
			// rests below where it began.
			if (transform.position.y <= defPos.y) {
				GetComponent<Rigidbody2D>().gravityScale = 0;
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				transform.position = new Vector3 (transform.position.x, defPos.y, transform.position.z);
				SetIsFall (false);
			}
		}
	}

	public void TouchSort(){
		soc.ChangeSortingOrder ("Foreground", 120);
	}

	public void RideCheck(){
		// Within 3 units of the ladder counts as mounting. The hand nozzle is put away, the figure
		// snaps to the ladder, it is sorted into Farest and engine mode is set. Farther away, it
		// is drawn in front and drops back down.
		if(Vector3.Distance(transform.position, ladderTgt.position)<3f){
			ActivateNormalNozzle (false);

			posSnap.enabled = true;
			posSnap.tgtPos = (Vector2)ladderTgt.position;

			soc.ChangeSortingOrder ("Farest", 120);

			SetIsFall (false);
			ChangeIsOnEngine(true);
		} else {
			soc.ChangeSortingOrder ("Foreground", 120);
			posSnap.enabled = false;

			SetIsFall (true);
		}
	}

	public void TouchBeganOffEngine(){
		// Acts only while mounted, so a touch on the ground leaves the nozzle setup unchanged.
		if (isOnEngine) {
			ActivateNormalNozzle (true);
			ChangeIsOnEngine(false);
		}
	}

	public void SetIsFall(bool fall){
		// Gravity scale and the growth value are set to the same number, 1 or 0, which Update's
		// squaring then starts from.
		if (fall) {
			//重力あげる
			GetComponent<Rigidbody2D>().gravityScale = 1f;

			gravityValue = 1f;
		} else {
			//重力切る
			GetComponent<Rigidbody2D>().gravityScale = 0f;

			gravityValue = 0f;
		}

		isFall = fall;
	}

	private void FallStart() {
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		EaserMoveParabola move = GetComponent<EaserMoveParabola>();
		move.tgtPos = transform.position;
		move.tgtPos.y = defPos.y;
		move.amp = 0;
		move.duration = 0.2f;
		move._ease = EaserEase.InCubic;
		move.EaseMove ();
	}

	private void ActivateNormalNozzle(bool activate){
		if (activate) {
			nozzleScaleSnap.enabled = true;
		} else {
			nozzleScaleSnap.enabled = false;
			// The removal animation runs only while the nozzle still has width in x.
			if (nozzleScaleSnap.transform.localScale.x != 0) {
				StartCoroutine ("NozzleRemoveAnim");
			}
		}
	}

	public bool IsOnEngineCheck(){
		return isOnEngine;
	}

	//ノズル持つかエンジン持つか、水撒き仕組みを二つ借りてるシステム（150616）
	public void ChangeIsOnEngine(bool onEngine){
		if (!onEngine) {
			isOnEngine = false;
			waterArchRenderer.sPosObj = waterStartNull [0].transform;
			waterArchRenderer.speedFactor = 0.12f;
			waterArchRenderer.gravity = Vector3.up * -0.04f;
			sm.nowWaterPower = 0.02f;
			collideParticle.startSize = 1f;
			waterArchRenderer.GetComponent<LineRenderer> ().SetWidth (0.3f, 0.5f);

			nozzleList [0].enabled = true;
			nozzleList [1].enabled = false;
		} else {
			// Engine mode doubles the arc speed and sets five times the power, 0.1. The flame and
			// rescuee scripts read that power for damage and pushes.
			isOnEngine = true;
			waterArchRenderer.sPosObj = waterStartNull [1].transform;
			waterArchRenderer.speedFactor = 0.24f;
			waterArchRenderer.gravity = Vector3.up * -0.04f;
			sm.nowWaterPower = 0.1f;
			collideParticle.startSize = 3f;
			waterArchRenderer.GetComponent<LineRenderer> ().SetWidth(0.3f, 2.0f);

			nozzleList [1].enabled = true;
			nozzleList [0].enabled = false;
		}
	}

	public void ShapeRideEngine() {
		soc.PlaySequence("normal");
		// Over 0.5 s it moves into the other shape, spins two full turns and halves its scale.
		// Disappear then switches its sequence off.
		SpriteActivator.SetActiveTS(gameObject, false);

		GetComponent<TSPositionSnap> ().enabled = false;
		GetComponent<TSScaleSnap> ().enabled = false;

		EaserMoveParabola	move = GetComponent<EaserMoveParabola>();
		EaserRotate	rot = GetComponent<EaserRotate>();
		EaserScale	scale = GetComponent<EaserScale>();

		move.duration = 0.5f;
		rot.duration = 0.5f;
		scale.duration = 0.5f;

		move.EaseMove(anotherShape.transform.position);
		rot.EaseRotate (new Vector3 (0, 0, 720f));
		scale.EaseScale (Vector3.one*0.5f);

		ActivateNormalNozzle (false);

		Invoke ("Disappear", 0.5f);
	}
	public void ShapeGetOffEngine() {
		SpriteActivator.SetActiveTS(gameObject, true);

		soc.PlaySequence("normal");
		soc.ChangeSortingOrder ("Foreground", 120);

		// Both coroutines run together. One plays the jump out; the other restores hand mode and
		// re-enables touch after settingGetOffTime.
		StartCoroutine ("ShapeGetOffAnim");

		settingGetOffTime = 0.5f;
		StartCoroutine ("SettingGetOff");
	}

	public bool IsMoving() {
		// True only when the move and scale eases are both still running.
		if (GetComponent<EaserMoveParabola> ().isMoving && GetComponent<EaserScale> ().isMoving) {
			return true;
		} else {
			return false;
		}

	}

	public void MakeHappy() {
		soc.PlaySequence ("joy");
	}

	private void Disappear(){
		soc.DisableSequence ();
	}

	private IEnumerator SettingGetOff(){
		float elapsed = 0;

		ActivateNormalNozzle (true);
		ChangeIsOnEngine(false);

		// Counts frame time up to settingGetOffTime, 0.5 s, before the touch element and the scale
		// parts come back on.
		while (elapsed < settingGetOffTime) {
			elapsed += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		GetComponent<TSElement> ().enabled = true;
		GetComponent<TSScaleSnap> ().enabled = true;
		GetComponent<TSScaleBegin> ().enabled = true;
	}

	private IEnumerator ShapeGetOffAnim(){
		// The nozzle comes back at full size at once, since removal shrank it to zero.
		nozzleScaleSnap.transform.localScale = Vector3.one;

		float elapsed = 0;

		EaserMoveParabola	move = GetComponent<EaserMoveParabola>();
		EaserRotate	rot = GetComponent<EaserRotate>();
		EaserScale	scale = GetComponent<EaserScale>();

		transform.localScale = Vector3.one * 0.5f;

		// Jumps to defPos with an arc height of 3 over 0.25 s, spins a full turn back in 0.2 s and
		// swells to 1.3 in 0.1 s. The scale snap is turned back on after 0.1 s.
		move.amp = 3;
		move.duration = 0.25f;
		rot.duration = 0.2f;
		scale.duration = 0.1f;

		move._ease = EaserEase.InSine;
		rot.tgtRot = Vector3.forward*-360;
		rot._ease = EaserEase.OutSine;

		move.EaseMove (defPos);
		rot.EaseRotate ();
		scale.EaseScale (new Vector3 (1.3f, 1.3f, 1.3f));

		while (elapsed < 0.1f) {
			elapsed += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		GetComponent<TSScaleSnap> ().enabled = true;
	}

	private IEnumerator NozzleRemoveAnim(){
		float elapsed = 0;

		EaserRotate nozzleEaserRotate = nozzleEaserScale.GetComponent<EaserRotate>();
		nozzleEaserRotate.duration = 0.3f;
		nozzleEaserScale.duration = 0.1f;
		// Removal runs in three steps. It squeezes to 0.8 while spinning a full turn, pops to 1.2
		// after 0.1 s, then shrinks to zero over 0.2 s after another 0.1 s.
		nozzleEaserScale.EaseScale (Vector3.one * 0.8f);
		nozzleEaserRotate.EaseRotate (new Vector3 (0, 0, nozzleEaserRotate.transform.eulerAngles.z - 360f));

		//ここしばらくウェイト
		elapsed = 0;
		while (elapsed < 0.1f) {
			elapsed += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		nozzleEaserScale.duration = 0.1f;
		nozzleEaserScale.EaseScale (Vector3.one * 1.2f);

		//しばらくウェイト
		elapsed = 0;
		while (elapsed < 0.1f) {
			elapsed += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		nozzleEaserScale.duration = 0.2f;
		nozzleEaserScale.EaseScale (Vector3.zero);
	}
}
