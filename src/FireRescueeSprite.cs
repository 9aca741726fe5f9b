/*
 * A person waiting to be rescued who can be touched, dragged or blasted with hose water. Drag and
 * position snap stay off until the scene state is PLAY; then they turn on once and snap to their
 * target. Any of these calls Rescue: a touch, dragging more than one unit from the snap target, or
 * gathering over 1 of blown water. Rescue clears isRemain, swaps to the full collider and
 * foreground sorting, and sets gravity to 5. After that, release or water starts a fall whose
 * gravity grows as a square until the object named "ground" is hit. Each voice call passes the
 * previous handle back to the audio manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class FireRescueeSprite : TSBehaviour {
	FireFighterStateManager sm;
	TSDragable tsd;
	TSPositionSnap tsps;

	public int	wetCount;
	public Animator	anim;

	bool	posInit;

	float	blowAmount;

	[SerializeField]
	Collider2D	colHalf;
	[SerializeField]
	Collider2D	colFull;

	AudioHandle	voiceHandle;

	bool	isFall;

	/// <summary>
	/// Grows by 0.2 each falling frame. Its square becomes the gravity scale.
	/// </summary>
	float	gravityValue;

	public bool isRemain = true;

	// Use this for initialization
	void Start () {
		sm = GameObject.FindObjectOfType<FireFighterStateManager> ();

		tsd = GetComponent<TSDragable> ();
		tsd.enabled = false;
		tsps = GetComponent<TSPositionSnap> ();
		tsps.enabled = false;

		anim = gameObject.GetComponent<Animator> ();
		colFull.enabled = false;
		colHalf.enabled = true;

		blowAmount = 0;
	}

	// Update is called once per frame
	void Update () {
		if (isFall) {
			gravityValue += 0.2f;
			// From the release value of sqrt 5 (about 2.24), the next frames give about 5.9, then
			// 7.0.
			GetComponent<Rigidbody2D>().gravityScale = gravityValue * gravityValue;
		}

		// posInit makes the PLAY setup run a single time.
		if (!posInit) {
			if (sm.state == FireFighterStateManager.SceneState.PLAY) {
				tsd.enabled = true;
				tsps.enabled = true;
				posInit = true;
				tsps.SetTgtPosition ();
			}
		}

		// Water sets this to 30, so the wet pose clears about 30 frames after the spray stops.
		// While wet, a rescued person is put back into falling mode.
		if (wetCount > 0) {
			if (!isRemain) {	//助け終わりなら
				SetIsFall(true);
			}
			if (--wetCount == 0) {
				anim.SetBool ("isWet", false);
			}
		}

		// With the 0.02 nozzle power added per stay call, about 50 calls bring the amount over 1
		// if little has decayed in between.
		if (blowAmount > 0) {
			blowAmount -= 0.002f;
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData){
		anim.SetBool ("isWet", false);

		string voiceName = string.Empty;
		if (isRemain) {
			// Integer Range leaves out the top bound, giving 0, 1 or 2 with equal chance.
			switch (UnityEngine.Random.Range(0,3)) {
			case 0:
				voiceName = "FireFighter/_NA/_rescuee/kocchikocchi";
				break;
			case 1:
				voiceName = "FireFighter/_NA/_rescuee/tasukete";
				break;
			case 2:
				voiceName = "FireFighter/_NA/_rescuee/ooi";
				break;
			default:
				voiceName = "FireFighter/_NA/_rescuee/hya";
				break;
			}
		} else {
			voiceName = UnityEngine.Random.value > 0.5f ? "FireFighter/_NA/_rescuee/arigato" : "FireFighter/_NA/_rescuee/tasukatta";

			// Touching someone already rescued runs Rescue again, which resets gravity, sorting
			// and colliders.
			Rescue ();

			anim.SetBool ("isGrabbed", true);
		}
		voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(voiceName, voiceHandle);
	}
	protected override void OnTouchMove(PointerEventData eventData){
		if (isRemain) {
			// Pulling more than one unit from the snap target counts as being dragged out.
			if (Vector3.Distance (transform.position, (Vector3)tsps.tgtPos) > 1f) {
				string voiceName = UnityEngine.Random.value > 0.5f ? "FireFighter/_NA/_rescuee/arigato" : "FireFighter/_NA/_rescuee/tasukatta";
				voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(voiceName, voiceHandle);

				anim.SetBool ("isGrabbed", true);
				Rescue ();
			}
		}
	}
	protected override void OnTouchEnd(PointerEventData eventData){
		anim.SetBool ("isGrabbed", false);
		// A solid collider is needed here for the ground collision to fire.
		GetComponent<Collider2D>().isTrigger = false;

		if (!isRemain) {
			SetIsFall(true);
			GetComponent<Rigidbody2D>().gravityScale = 5f;
			// The fall grows on from the base scale: gravityValue squared is 5.
			gravityValue = Mathf.Sqrt(5f);
		}
	}

	void OnCollisionEnter2D(Collision2D col){
		// Only an object named exactly "ground" ends the fall, and gravity returns to the fixed
		// scale of 5.
		if (col.gameObject.name == "ground") {
			anim.SetBool ("isGround", true);
			SetIsFall (false);
			gravityValue = 0;
			GetComponent<Rigidbody2D> ().gravityScale = 5f;
		}
	}
	void OnTriggerStay2D(Collider2D col){
		if (col.gameObject.GetComponent<FireFighterHoseWater> () != null) {
			// For a rescued person, the spray halts the fall and pushes the body away from the
			// water with a continuous force of power times 10000, for example 1000 at the engine's
			// 0.1.
			if (!isRemain) {			
				SetIsFall (false);
				GetComponent<Rigidbody2D> ().gravityScale = 5f;
				gravityValue = 0;

				float power = sm.nowWaterPower;
				Vector2 force = (Vector2)transform.position - (Vector2)col.transform.position;
				force = force.normalized * power*10000;
				GetComponent<Rigidbody2D> ().AddForce(force);
			} else {
				// While still waiting, the scale jitters between 0.9 and 1.1 as blown water builds
				// up.
				transform.localScale = Vector3.one * UnityEngine.Random.Range (0.9f, 1.1f);

				blowAmount += sm.nowWaterPower;
				// Crossing 1 frees the person with an impulse of power times 1000 away from the
				// water, for example 20 at 0.02. Later stays take the rescued branch, since Rescue
				// cleared isRemain.
				if (blowAmount > 1f) {
					Rescue ();

					anim.SetTrigger("isBlowed");

					float power = sm.nowWaterPower;
					Vector2 force = (Vector2)transform.position - (Vector2)col.transform.position;
					force = force.normalized * power*1000;
					GetComponent<Rigidbody2D> ().AddForce (force,ForceMode2D.Impulse);
				}
			}

			// Speaks only when not already wet, so steady spray does not call the voice every
			// physics step.
			if (wetCount == 0) {
				string voiceName = string.Empty;
				switch (UnityEngine.Random.Range(0,3)) {
				case 0:
					voiceName = "FireFighter/_NA/_rescuee/uwa";
					break;
				case 1:
					voiceName = "FireFighter/_NA/_rescuee/pupepope";
					break;
				case 2:
					voiceName = "FireFighter/_NA/_rescuee/tsumeta";
					break;
				default:
					voiceName = "FireFighter/_NA/_rescuee/uwa";
					break;
				}

				voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(voiceName, voiceHandle);
			}
			wetCount = 30;
			anim.SetBool ("isWet", true);
		}
	}

	void OnCollisionExit2D(Collision2D col){
		if (col.gameObject.name == "ground") {			
			anim.SetBool ("isGround", false);
		}
	}

	/// <summary>
	/// Dragging is turned on and the position snap off, so the person no longer springs back to the
	/// target.
	/// </summary>
	void Rescue(){
		isRemain = false;
		GetComponent<Rigidbody2D>().gravityScale = 5f;
		wetCount = 0;
		tsd.enabled = true;
		tsps.enabled = false;
		colFull.enabled = true;
		colHalf.enabled = false;
		GetComponent<Renderer> ().sortingLayerName = "Foreground";
		GetComponent<Renderer> ().sortingOrder = 30;
	}

	public void SetIsFall(bool fall){
		isFall = fall;
	}
}
