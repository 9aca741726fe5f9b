/*
 * Drives a bug that now and then appears just past the right edge at a random height and flies
 * left by impulses applied each frame. A touch pauses its animation; on release it falls for a
 * random number of frames and then resumes. While it is grabbed it does not move, and leaving the
 * camera view ends the flight.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSFlowerBug : TSBehaviour
{
		protected SequencialObjectController soc;
		protected bool isFlying;
		int touchedCount;
		Vector2 screenSize;
		
		// Use this for initialization
		protected virtual void Start () {
				// This is the top-right viewport corner in world units; its x and y bound the
				// spawn position.
				screenSize = Camera.main.ViewportToWorldPoint(Vector3.one);
				Debug.Log (screenSize);
				soc = GetComponent<SequencialObjectController>();
		}
		
		// Update is called once per frame
		void Update () {
				if(isGrabbed) return;
				// The counter drops each frame; for example, 20 on release gives 19 falling
				// frames, and the animation resumes on the last one.
				if((touchedCount -= 1) > 0) {
						FallUpdate();
						if(touchedCount == 1) {
								soc.PauseSequence(false);
						}
						return;
				}
				if(isFlying) {
						FlyUpdate();
				} else if(Random.value > 0.99f) {
						transform.position = Vector3.right * (screenSize.x * 1.1f) + Vector3.up * Random.Range(-screenSize.y,screenSize.y) * 0.8f;
						isFlying = true;
				}
		}

		protected override void OnTouchBegan(PointerEventData eventData)
		{
				soc.PauseSequence(true);
		}
		protected override void OnTouchEnd(PointerEventData eventData)
		{
				touchedCount = Random.Range(20,60);
		}

		protected virtual void FlyUpdate()
		{
				soc.curSeqObj.fps = 10;
				Vector2 v = Vector2.right * Random.Range(-0.5f,-0.1f) + Vector2.up * Random.Range(-1f,1f);
				GetComponent<Rigidbody2D>().AddForce(v,ForceMode2D.Impulse);
		}

		protected virtual void FallUpdate()
		{
				GetComponent<Rigidbody2D>().AddForce(Vector2.up * -1,ForceMode2D.Impulse);
		}

		void OnBecameInvisible() {
				isFlying = false;
		}

}
