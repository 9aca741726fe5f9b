/*
 * Flies a vegetable along an eased parabola into the basket at the object named _basketPos, while
 * it spins and shrinks to a tenth of its size. The move, spin and shrink all use one duration. Go
 * starts the flight, and Update keeps the arc aimed at the basket's current position until all
 * three easers stop.
 */
using UnityEngine;

[RequireComponent (typeof (EaserMoveParabola))]
[RequireComponent (typeof (EaserScale))]
[RequireComponent (typeof (EaserRotate))]
public class FarmerVegiAnim : FarmerVegiAnimBehaviour {
	private EaserMoveParabola eMoveParabola;
	private EaserRotate eRot;
	private EaserScale eScale;
	private GameObject moveTgt;

	[SerializeField]
	private float animDuration = 1f;

	public override void Go () {
		eMoveParabola = GetComponent<EaserMoveParabola>();
		eRot = GetComponent<EaserRotate>();
		eScale = GetComponent<EaserScale>();

		moveTgt = GameObject.Find("_basketPos");

		gameObject.GetComponent<TSRotationSnap>().enabled = false;

		eMoveParabola.tgtPos = moveTgt.transform.position;
		eMoveParabola.amp = 5f;
		eScale.tgtScale = Vector3.one * 0.1f;

		eMoveParabola._ease = EaserEase.OutSine;
		eRot._ease=EaserEase.InOutSine;
		eScale._ease=EaserEase.OutSine;

		// The spin runs toward the basket: from the right of it, or level with it, the target is
		// +720 degrees on z (two full turns), and from the left it is -720.
		if(transform.position.x >= moveTgt.transform.position.x)
			eRot.tgtRot = new Vector3(0,0,720);
		else
			eRot.tgtRot = new Vector3(0,0,-720);

		eMoveParabola.duration = eRot.duration = eScale.duration = animDuration;

		eMoveParabola.EaseMove();
		eRot.EaseRotate();
		eScale.EaseScale();

		// At 70% of the flight, e.g. 0.7 s of the default 1 s, the sprites move to the Farest
		// sorting layer; when the flight ends, the carrier is scaled to 1.1.
		Invoke ("ChangeSort", animDuration * 0.7f);
		Invoke ("CarrierReaction", animDuration);
	}

	void Update(){
		if(isMoving){
			eMoveParabola.tgtPos = moveTgt.transform.position;
		}

		if(!eMoveParabola.isMoving && !eRot.isRotating && !eScale.isMoving)
			isMoving = false;
	}

	private void ChangeSort(){
		SpriteRenderer[] sprs = transform.GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer spr in sprs){
			spr.sortingLayerName = "Farest";
		}
	}

	private void CarrierReaction(){
		FarmerTractorCarrier carrier = GameObject.FindObjectOfType<FarmerTractorCarrier>();

		carrier.transform.localScale = Vector3.one*1.1f;
	}
}
