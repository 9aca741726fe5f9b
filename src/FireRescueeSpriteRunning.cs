/*
 * A rescuee that starts out already rescued. Start clears isRemain, fires the running animation,
 * sets gravity to 5 and plays a thank-you line. A touch only replays a thank-you voice. Release
 * starts a fall whose gravity grows as a square, and the object named "ground" stops it. Hose
 * water stops the fall, pushes the body away from the water and keeps it wet for 30 frames.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FireRescueeSpriteRunning : TSBehaviour {
	FireFighterStateManager sm;
	TSDragable tsd;
	TSPositionSnap tsps;

	public int	wetCount;
	public Animator	anim;

	bool	posInit;

	float	blowAmount;

	AudioHandle	voiceHandle;

	bool	isFall;

	float	gravityValue;

	public bool isRemain = true;

	// Use this for initialization
	void Start () {
		sm = GameObject.FindObjectOfType<FireFighterStateManager>();

		anim = gameObject.GetComponent<Animator> ();

		blowAmount = 0;

		// Overrides the inspector default of true, so the water handler takes the pushing branch.
		isRemain = false;

		anim.SetTrigger ("alreadyRunning");
		anim.SetBool ("isGround", false);
		GetComponent<Rigidbody2D>().gravityScale = 5f;
		wetCount = 0;

		string voiceName = UnityEngine.Random.value > 0.5f ? "FireFighter/_NA/_rescuee/arigato" : "FireFighter/_NA/_rescuee/tasukatta";
		voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(voiceName, voiceHandle);
	}

	// Update is called once per frame
	void Update () {
		if (isFall) {
			gravityValue += 0.2f;
			// From the release value of sqrt 5, the scale runs about 5.9, 7.0 and 8.0 on the
			// following frames.
			GetComponent<Rigidbody2D>().gravityScale = gravityValue * gravityValue;
		}

		// Counts down the wet frames and, since the person is rescued, keeps falling mode on while
		// wet. The wet pose ends when the count reaches zero.
		if (wetCount > 0) {
			if (!isRemain) {	//助け終わりなら
				SetIsFall(true);
			}
			if (--wetCount == 0) {
				anim.SetBool ("isWet", false);
			}
		}

		if (blowAmount > 0) {
			blowAmount -= 0.002f;
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData){
		anim.SetBool ("isWet", false);

		string voiceName = UnityEngine.Random.value > 0.5f ? "FireFighter/_NA/_rescuee/arigato" : "FireFighter/_NA/_rescuee/tasukatta";
		voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(voiceName, voiceHandle);
	}

	protected override void OnTouchEnd(PointerEventData eventData){
		anim.SetBool ("isGrabbed", false);
		GetComponent<Collider2D>().isTrigger = false;

		SetIsFall(true);
		GetComponent<Rigidbody2D>().gravityScale = 5f;
		// The fall grows on from the base scale: gravityValue squared is 5.
		gravityValue = Mathf.Sqrt(5f);
	}

	void OnCollisionEnter2D(Collision2D col){
		if (col.gameObject.name == "ground") {
			Debug.Log ("ground!!!");
			anim.SetBool ("isGround", true);
			SetIsFall (false);
			gravityValue = 0;
			GetComponent<Rigidbody2D> ().gravityScale = 5f;
		}
	}
	void OnTriggerStay2D(Collider2D col){
		if (col.gameObject.GetComponent<FireFighterHoseWater> () != null) {
			if (!isRemain) {			
				SetIsFall (false);
				GetComponent<Rigidbody2D> ().gravityScale = 5f;
				gravityValue = 0;

				float power = sm.nowWaterPower;
				Vector2 force = (Vector2)transform.position - (Vector2)col.transform.position;
				// The direction runs from the water object toward this body. At the engine's power
				// of 0.1 the force is 1000 per physics step.
				force = force.normalized * power*10000;
				GetComponent<Rigidbody2D> ().AddForce(force);
			}

			// The voice plays only on the first contact after drying off. Every contact resets the
			// count to 30.
			if (wetCount == 0) {
				voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("FireFighter/voice_uwa-", voiceHandle);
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

	public void SetIsFall(bool fall){
		isFall = fall;
	}
}
