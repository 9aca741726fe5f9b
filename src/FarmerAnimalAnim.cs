/*
 * Drops an animal down to the line at y = -2.5 with an eased move. Once that move has ended, it
 * applies a steady extra downward force and makes the animal hop outward, to the right when x ≥ 0
 * and to the left otherwise. A hop fires each time the timer reaches one full pass of the sprite
 * list at animalFPS, and only while the animation flag is on. Go starts the move and the
 * animation. Stop halts both. Update clears the inherited isMoving flag once the animal leaves the
 * camera view.
 */
using UnityEngine;

[RequireComponent(typeof(EaserMove))]
[RequireComponent(typeof(TSAnimation))]
public class FarmerAnimalAnim : FarmerVegiAnimBehaviour {

	float animal_t;

	EaserMove eMove;

	TSAnimation anim;

	/// <summary>
	/// Frames of the fall; at animalFPS 15 the eased drop lasts 5/15 ≈ 0.33 s.
	/// </summary>
	int fallAnimalFrame = 5;
	int animalFPS = 15;

	void Awake () {
		anim = GetComponent<TSAnimation> ();
		anim.fps = animalFPS;
	}

	void FixedUpdate () {
		if (!GetComponent<EaserMove> ().isMoving) {
			animal_t += Time.deltaTime;
			GetComponent<Rigidbody2D> ().AddForce(new Vector2 (0,-80)*GetComponent<Rigidbody2D> ().mass);

			if (transform.position.x >= 0) {
				if (transform.localScale.x > 0) {
					transform.localScale = new Vector3 (-1 * transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}

			// Hop interval is one sprite pass: 30 sprites at 15 fps give 2 s between hops. Go
			// presets animal_t to that length, so the first hop fires right after landing.
			if (animal_t >= (anim.spriteList.Length / (float)animalFPS) && anim.isAnimation) {
				if (transform.position.x >= 0) {
					GetComponent<Rigidbody2D> ().AddForce (new Vector2 (800, 1500) * GetComponent<Rigidbody2D> ().mass);
				} else {
					GetComponent<Rigidbody2D> ().AddForce (new Vector2 (-800, 1500) * GetComponent<Rigidbody2D> ().mass);
				}
				if (animSound != null) {
					AudioManager.Instance.PlaySE (animSound);
				}
				animal_t = 0;
			}
		}
	}

	public override void Go () {
		eMove = GetComponent<EaserMove> ();

		eMove.duration = ((float)fallAnimalFrame / animalFPS);
		animal_t = (GetComponent<TSAnimation> ().spriteList.Length / (float)animalFPS);
		// From above the landing line it falls in with InCubic; from at or below it, it rises with
		// an OutBack overshoot.
		if (transform.position.y > -2.5f) {
			eMove._ease = EaserEase.InCubic;			
		} else {
			eMove._ease = EaserEase.OutBack;
		}

		eMove.EaseMove (new Vector3 (transform.position.x, -2.5f, 0));

		anim.isAnimation = true;
	}

	void Update () {
		if (IsOutOfScreen ()) {
			isMoving = false;
		}
	}

	bool IsOutOfScreen () {
		Vector3 viewportPos;
		viewportPos = FindObjectOfType<Camera>().WorldToViewportPoint(transform.position);
		//Z値の設定はWorldToViewportPoint関数がZ値を上書きしてしまうので、上書きしないように記録しておく
		viewportPos.z = transform.position.z;
		// Points exactly on a viewport edge already count as off screen.
		if( viewportPos.x<=0 || viewportPos.x>=1 ||viewportPos.y<=0 || viewportPos.y>=1 ){
			return true;
		}

		return false;
	} 

	/// <summary>
	/// eMove is assigned only in Go, so Go must run before Stop.
	/// </summary>
	public override void Stop () {
		eMove.Stop ();
		anim.isAnimation = false;
	}
}
