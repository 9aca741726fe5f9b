/*
 * While emitting, spawns one drop each time the gathered time passes 1/emitRate seconds, at a
 * random point of a rectangle around the emitter in its local space. Each drop gets this emitter
 * as its reference and the set scale. The drop's particle renderer copies the sprite's sorting so
 * its splash draws with it. When not emitting, the emitter drifts left 0.01 per frame and the
 * timer resets.
 */
using UnityEngine;

public class FireRainEmitter : MonoBehaviour {
	public GameObject	particleObj;
	public Vector3	particleScale;
	public float	emitRate;
	public Vector2	emitRect;
	public bool	isEmitting;

	float	updateCount;


	// Use this for initialization
	void Start () {
		updateCount = 0;
	}

	// Update is called once per frame
	void Update () {
		if (!isEmitting) {
			transform.position += Vector3.left * 0.01f;
			updateCount = 0;
			return;
		}
			
		updateCount += Time.deltaTime;

		// At an emitRate of 20, a drop comes once more than 0.05 s has gathered. At most one drop
		// spawns per frame, and the surplus time is dropped.
		if (updateCount > 1f / emitRate) {
			// Each axis offset runs from -emitRect/2 to +emitRect/2.
			Vector3 randPos = new Vector3 ((UnityEngine.Random.value-0.5f) * emitRect.x, (UnityEngine.Random.value-0.5f) * emitRect.y, 0);
			GameObject drop = Instantiate (particleObj, transform.TransformPoint(randPos), Quaternion.identity);

			ParticleSystemRenderer psr = drop.GetComponent<ParticleSystemRenderer> ();
			SpriteRenderer sr = drop.GetComponent<SpriteRenderer> ();
			FireRainDrop frd = drop.GetComponent<FireRainDrop> ();
			if (frd != null) {
				frd.emitterObj = gameObject;
			}

			drop.transform.localScale = particleScale;

			psr.sortingLayerName = sr.sortingLayerName;
			psr.sortingOrder = sr.sortingOrder;

			updateCount = 0;
		}
	}

	public void EmitterActivate(bool emitting){
		isEmitting = emitting;
	}
}
