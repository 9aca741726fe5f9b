/*
 * A confetti piece that lives for a randomized number of frames, 90 to 110 percent of
 * baseLifeLength. On touching a Fire_WaterCollision trigger, it hides its sprite, stops, plays its
 * particle system and is destroyed after that system's start lifetime.
 */
using UnityEngine;

public class FireCakeConfettiParticle : MonoBehaviour {
	public int baseLifeLength;
	public float rainPower;

	private int lifeLength;
	private int updateCount;

	private float h, s, v;

	private bool isLanded;

	[SerializeField]
	private int colorNum = 3;
	private ParticleSystem ps;
	private Rigidbody2D body;
	public bool rotateDirection;

	[SerializeField]
	private Material[] confettiMaterial;
	[SerializeField]
	private int hueOffset;

	[HideInInspector]
	public GameObject emitterObj;
	private SpriteRenderer spr;

	void Start () {
		lifeLength= Mathf.RoundToInt(baseLifeLength*Random.Range(0.9f,1.1f));
		isLanded = false;

		ps = gameObject.GetComponent<ParticleSystem>();
	}
	
	void Update () {
		if(isLanded)
			return;

		// Counts frames, not seconds, and stops counting once the piece has landed.
		if(++updateCount==lifeLength){
			Destroy(this.gameObject,0);
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		// Lands where the water does: on the ground or a building.
		if(col.gameObject.tag == "Fire_WaterCollision")
			Emit();
	}

	private void Emit(){
		if(ps!=null && !isLanded){
			SpriteActivator.SetActiveSprite(this.gameObject,false);
			ps.Play();
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			GetComponent<Rigidbody2D>().gravityScale = 0;
			isLanded = true;
			Destroy(gameObject,ps.startLifetime);
		}
	}
}
