/*
 * Spawns copies of twinklePrefab at random points within plus or minus emitRect of this object,
 * about emitFps times per second, and destroys itself after emitDuration. Each copy's first
 * sequence is set to run at oneFps for one pass. The copy is destroyed after that pass's length.
 */
using UnityEngine;

public class TwinkleEmitter : MonoBehaviour {

	[SerializeField] private GameObject twinklePrefab;

	public int emitFps;
	public float emitDuration;
	public Vector2	emitRect;

	public int oneFps;
	float oneDuration;

	float emitInterval_t;
	float emitDuration_t;
	
	// Use this for initialization
	void Start () {
	
		emitInterval_t = 0;
		emitDuration_t = 0;

		SequencialObject	soj = twinklePrefab.GetComponent<SequencialObjectController>().seqObjList[0];
		// One pass lasts frame count over oneFps; 6 frames at 12 fps gives 0.5 s.
		oneDuration = soj.objList.Length / (float)oneFps;
	}
	
	// Update is called once per frame
	void Update () {
	
		emitInterval_t += Time.deltaTime;
		emitDuration_t += Time.deltaTime;

		if (emitInterval_t > 1f / emitFps) {
			
			// Reset to zero rather than reduced by the interval, so leftover time is dropped and
			// the real rate can run below emitFps.
			emitInterval_t = 0;

			var	emitPos = new Vector2(
				this.transform.position.x + Random.Range(-emitRect.x, emitRect.x),
				this.transform.position.y + Random.Range(-emitRect.y, emitRect.y)
				);

			GameObject twinkle = Instantiate(twinklePrefab, emitPos, this.transform.rotation) as GameObject;
			SequencialObject soj = twinkle.GetComponent<SequencialObjectController>().seqObjList[0];
			soj.fps = oneFps;
			soj.duration = oneDuration;
			Destroy(twinkle,oneDuration);
		}

		if(emitDuration_t > emitDuration){
			Destroy(gameObject);
		}
	}
}
