/*
 * A rain drop that lives for a randomized number of frames. It is removed early once it rises more
 * than half the cloud's height above the emitter's position. On entering a collider tagged
 * Fire_WaterCollision, other than the emitter, it hides its sprite, stops dead, plays its splash
 * particles and is destroyed after their lifetime. A landed drop skips the frame checks.
 */
using UnityEngine;

public class FireRainDrop : MonoBehaviour {
	public int baseLifeLength;
	public float rainPower;

	int	lifeLength;
	int	updateCount;

	bool	isLanded;

	ParticleSystem	ps;
	Rigidbody2D	body;

	public bool rotateDirection;

	[HideInInspector]
	public GameObject emitterObj;
	SpriteRenderer	spr;
	SpriteRenderer	cloudSpr;

	// Use this for initialization
	void Start () {
		// With a base of 100, the life comes out between 90 and 110 frames.
		lifeLength = Mathf.RoundToInt(baseLifeLength * Random.Range (0.9f, 1.1f));

		isLanded = false;

		ps = gameObject.GetComponent<ParticleSystem> ();
		cloudSpr = emitterObj.GetComponent<SpriteRenderer> ();
	}

	// Update is called once per frame
	void Update () {
		if (isLanded) {
			return;
		}

		float parentPosY = emitterObj.transform.position.y;

		float dropPosY = transform.position.y;

		Vector3 cloudSize = cloudSpr.bounds.size;
		// True when the drop's y is above the emitter's y plus half the cloud sprite's height.
		if (parentPosY < dropPosY - (cloudSize.y/2)) {
			Destroy (this.gameObject);
		}

		
		// The count is incremented before the compare, so the drop goes on exactly the
		// lifeLength-th unlanded frame.
		if (++updateCount == lifeLength) {
			Destroy (this.gameObject,0f);
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		if (col.gameObject == emitterObj) {
			return;
		}
			

		if(ps!=null && !isLanded){
			if (col.gameObject.tag == "Fire_WaterCollision") {
				SpriteActivator.SetActiveSprite (gameObject, false);

				ps.Play ();
				GetComponent<Rigidbody2D> ().velocity = Vector2.zero;	//勢い完全に殺す
				GetComponent<Rigidbody2D> ().gravityScale = 0;
				isLanded = true;
				Destroy (gameObject, ps.startLifetime);
			}
		}
	}
}
