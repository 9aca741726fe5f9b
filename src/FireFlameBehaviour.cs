/*
 * A flame that grows toward a random maximum scale between 0.5 and 1, and shrinks while its
 * countdown is non-negative. Rain, hose water and blowing each restart that countdown and set the
 * shrink speed. At zero scale the flame marks itself gone, is destroyed and plays a sound, and
 * each frame ChangeFlame maps the scale to an animation.
 */
using UnityEngine;

public class FireFlameBehaviour : MonoBehaviour {
	private FireFighterStateManager sm;
	protected ParticleSystem steam;
	private Animator anim;
	protected int isDecreasingCount;
	protected float baseScale;
	protected float maxScale = 1;
	protected float incScaleSpeed = 0.02f;
	protected float decScaleSpeed = 0.02f;
	public bool isRemain = true;

	void Start () {
		sm = FindObjectOfType<FireFighterStateManager>();
		Setting();
	}

	protected virtual void Setting(){
		steam = transform.GetComponentInChildren<ParticleSystem>();
		anim = transform.GetComponentInChildren<Animator>();

		maxScale = Random.Range(0.5f,1);
		baseScale = 0;
		isDecreasingCount = 0;
	}
	
	void Update () {
		// The countdown drops every frame: a rain hit of 5 gives five shrinking frames, and hose
		// water or blowing of 10 gives ten.
		isDecreasingCount--;

		if(isDecreasingCount < 0){
			if(steam.enableEmission){
				steam.enableEmission = false;
			}

			if (baseScale < maxScale){
				baseScale += incScaleSpeed * Random.Range (0.8f, 1.2f);
			}
		}else{
			if(baseScale>0){
				baseScale -= decScaleSpeed * Random.Range (0.7f, 1.3f);

				if(baseScale<0){
					baseScale = 0;

					isRemain = false;
					Destroy(this.gameObject);
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("FireFighter/syoka", false);
				}
			}
		}

		ChangeFlame();
	}

	protected virtual void ChangeFlame(){
		int animeID;

		// Scale over 0.8 gives animation 3, over 0.4 gives 2, and anything else gives 1; e.g. 0.5
		// maps to 2.
		if(baseScale > 0.8f)
			animeID = 3;
		else if (baseScale > 0.4f)
			animeID = 2;
		else
			animeID = 1;

		anim.SetInteger("flameAnimeID", animeID);
	}

	void OnTriggerEnter2D(Collider2D col) {
		if (col.gameObject.GetComponent<FireRainDrop> () != null) {
			decScaleSpeed = col.gameObject.GetComponent<FireRainDrop> ().rainPower;
			isDecreasingCount = 5;

			steam.enableEmission = true;
		}
	}

	/// <summary>
	/// Stay rather than Enter, so the countdown is refreshed on each physics step while the hose
	/// touches the flame.
	/// </summary>
	void OnTriggerStay2D(Collider2D col){
		if(col.gameObject.GetComponent<FireFighterHoseWater>()!=null){
			decScaleSpeed = sm.nowWaterPower;
			isDecreasingCount = 10;

			steam.enableEmission=true;
		}
	}

	public virtual void OnBlow(){
		decScaleSpeed = sm.nowWaterPower;
		isDecreasingCount = 10;

		gameObject.GetComponent<Rigidbody2D>().AddTorque(-Random.Range(30f,100f));
	}
}
