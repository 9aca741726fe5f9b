/*
 * Spawns particles at random points in emitRect around itself while isEmitting is set, copying
 * each sprite's sorting onto its particle renderer. The emitter destroys itself 0.3 s after Start.
 */
using UnityEngine;

public class FireCakeConfettiEmitter : MonoBehaviour {
	public GameObject particleObj;
	public Vector3 particleScale;

	public float emitRate;

	public Vector2 emitRect;

	public bool isEmitting;

	private float updateCount;

	void Start () {
		updateCount = 0;

		Destroy(this.gameObject,0.3f);
	}
	
	void Update () {
		if(!isEmitting){
			updateCount = 0;
			return;
		}

		updateCount+=Time.deltaTime;

		// Emits one particle per 1/emitRate seconds and carries the remainder forward; with
		// emitRate 10 and a 0.25 s frame, two particles spawn and 0.05 s is kept.
		while(updateCount>1/emitRate){
			Vector3 basePos = new Vector3((Random.value - 0.5f) * emitRect.x,(Random.value - 0.5f) * emitRect.y,0);
			GameObject particle = Instantiate (particleObj, transform.TransformPoint (basePos), Quaternion.identity);
			ParticleSystemRenderer ren = particle.GetComponent<ParticleSystemRenderer>();
			SpriteRenderer spr = particle.GetComponent<SpriteRenderer>();
			FireRainDrop frd = particle.GetComponent<FireRainDrop>();

			if(frd!=null)
				frd.emitterObj = this.gameObject;

			particle.transform.localScale = particleScale;

			ren.sortingLayerName=spr.sortingLayerName;
			ren.sortingOrder=spr.sortingOrder;

			updateCount-=1/emitRate;
		}
	}

	public void EmitterActivate(bool emitting){
		isEmitting = emitting;
	}
}
