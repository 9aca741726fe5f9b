/*
 * Animates a cloud sprite that rushes outward from the plane's heading. Reset places it on a
 * random ellipse around the midpoint of the manager's default and current centres. Each frame it
 * then grows, moves away from dirCenter faster as it grows, and fades in, and it respawns once it
 * is too large or too far out. Clouds whose isSpaceElement differs from the manager's isInSpace
 * stay parked off-screen and retry later.
 */
using UnityEngine;

public class PilotCloudMove : MonoBehaviour {
	protected PilotStateManager psm;
	protected TSElement tse;
	protected SpriteRenderer sr;

	private bool isAppear = false;

	protected float curSpeed = 0;

	protected float maxDistanceFromCenter = 15;

	[SerializeField]
	protected float maxmumSpeed = 1.2f;
	[SerializeField]
	protected float minimumSpeed = 0.5f;
	[SerializeField]
	protected float scaleSpeed = 0.002f;

	[SerializeField]
	private bool isSpaceElement;

	protected float maxEmitDis = 12;
	protected float minEmitDis = 2;
	protected float emitterAspect = 0.5f;

	void Start () {
		this.psm = FindObjectOfType<PilotStateManager>();
		this.tse = GetComponent<TSElement> ();
		this.sr = GetComponent<SpriteRenderer> ();

		isAppear = false;
		Reset (true);
	}
	
	void Update () {

		// A grabbed cloud freezes, and a parked one has isAppear false and is skipped.
		if (this.tse != null && this.tse.isGrabbed)
			return;

		if (!this.isAppear)
			return;
		
		UpdateTransform ();
	}

	protected virtual void UpdateTransform(){
		var tgtScale = this.transform.localScale.x + scaleSpeed * this.psm.dirSpeed;

		// 最大スピードアップ時には演出に時間をかける
		tgtScale *= Mathf.Pow ( 1.005f, psm.dirSpeed );

		this.transform.localScale = Vector3.one * tgtScale;

		var col = this.sr.color;
		var a = col.a;
		// アルファは時限的に増加，減少
		if (tgtScale > 3) {
			a -= 0.02f * psm.dirSpeed;
			if (a < 0) {
				Reset (false);
			} else {
				col.a = a;
				this.sr.color = col;
			}
		} else if (a < 1) {
			a += 0.02f * psm.dirSpeed;
			if (a > 1)
				a = 1;
			col.a = a;
			this.sr.color = col;
		}

		// The push is proportional to the distance from dirCenter, so clouds near the centre
		// barely move and outer ones speed away.
		var addVel = this.transform.position - psm.dirCenter;
		addVel *= 0.02f;

		// 移動速度と加速変数がかかる
		addVel *= this.curSpeed * tgtScale * psm.dirSpeed;

		this.transform.position += addVel;

		// This limit is measured from the world origin, not from dirCenter.
		if (this.transform.position.magnitude > this.maxDistanceFromCenter) {
			Reset (false);
		}
	}

	protected virtual void Reset( bool isStart ){
		this.isAppear = false;

		// 現在の空間状態によって、出現可能不可能
		if (psm.isInSpace != isSpaceElement) {
			// Parked far to the right with isAppear false; Invoke calls Reset by name after 1 to 8
			// seconds to check the space state again.
			transform.position = Vector3.right * 1000;
			base.Invoke ("Reset", Random.Range (1f, 8f));
			return;
		}

		var angle = Random.Range(0f,Mathf.PI * 2f);
		var distance = Random.Range(minEmitDis,maxEmitDis);

		// The offset lies on an ellipse half as tall as it is wide, 2 to 12 units out.
		var offset = new Vector3( Mathf.Sin(angle), Mathf.Cos(angle) * emitterAspect, 0);
		offset = offset * distance;

		var point = psm.defaultCenter + (psm.dirCenter - psm.defaultCenter) * 0.5f + offset;

		transform.position = point;

		if( isStart ){
			transform.localScale = Vector3.one * Random.Range ( 0.1f, 1f );
		} else {
			// Respawned clouds start small and fully transparent so they fade in, while the first
			// spawn keeps the sprite's own colour.
			transform.localScale = Vector3.one * Random.Range ( 0.05f, 0.1f );
			transform.localRotation = Quaternion.Euler (Vector3.zero);
			var col = Color.white;
			col.a = 0;
			sr.color = col;
		}

		this.curSpeed = Random.Range (minimumSpeed, maxmumSpeed);
		this.isAppear = true;
	}

	protected void Reset(){
		Reset (false);
	}
}
