/*
 * Replaces the bug's steady drift with large up-and-left impulses, at most one every 15 frames.
 * They are more likely the lower the butterfly sits on screen, and the animation speed follows the
 * upward velocity that results.
 */
using UnityEngine;

public class TSFlowerBugButterfly : TSFlowerBug
{
		int intervalCount;
		int forceInterval = 15;

		// Use this for initialization
		protected override void Start () {
				base.Start ();
		}

		protected override void FlyUpdate()
		{
			if((intervalCount -= 1) > 0) return;

			float dy = Camera.main.WorldToViewportPoint(transform.position).y - 0.5f;
			dy = Mathf.Clamp(dy,-0.3f,0.3f);
			if(Random.value > 0.8f + (dy * 0.5f)) {
				Vector2 v = Vector2.right * Random.Range(-2f,-1.5f) + Vector2.up * Random.Range(2f,4);
				v *= 4;
				GetComponent<Rigidbody2D>().AddForce(v,ForceMode2D.Impulse);
				
				float yv = GetComponent<Rigidbody2D>().velocity.y * 2;
				// For example, an upward speed of 3 gives 7 fps; falling gives 1.
				yv = Mathf.Max(yv,0f)+1f;
				soc.curSeqObj.fps = Mathf.RoundToInt(yv);
				intervalCount = forceInterval;
			}
		}
}
