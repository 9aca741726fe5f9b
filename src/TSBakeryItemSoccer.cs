/*
 * While burstCount is above zero, the bread bounces off the screen edges with a collision sound.
 * Five touches stop the bouncing, so it can fly off screen. OnBecameInvisible then clears isRemain
 * and destroys it after three seconds.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TSBakeryItemSoccer : TSBakeryItem {
	TSScaleSnap tsss;
	TSScaleBegin tssb;
	Vector2 mySize;

	int burstCount = 5;

	[SerializeField]
	AudioClip collideSE = default(AudioClip);

	// Use this for initialization
	protected override void Setting () {
		tsss = GetComponent<TSScaleSnap>();
		tssb = GetComponent<TSScaleBegin>();
		// Fixes the target scale at 2 and the touch scale at 2.05.
		tsss.tgtScale = 2;
		tssb.defScale = 2.05f;
	}

	protected void FixedUpdate() {
		if (burstCount > 0) {
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(transform.position);
			// Projects a point half the sprite's width from the world origin and subtracts 0.5. If
			// that point projects to 0.55, the ball bounces when its centre is within 0.05 of an
			// edge.
			float offsetX = Camera.main.WorldToViewportPoint(Vector2.one * spriteRenderer.bounds.size.x * 0.5f).x - 0.5f;
			float offsetY = Camera.main.WorldToViewportPoint(Vector2.one * spriteRenderer.bounds.size.y * 0.5f).y - 0.5f;

			Vector2 dirVec = GetComponent<Rigidbody2D>().velocity;
			bool isCollide = false;
			// A component flips only while moving toward that edge, so a ball already heading back
			// is not flipped again.
			if (viewportPos.x < offsetX && dirVec.x < 0) {
				GetComponent<Rigidbody2D>().velocity = dirVec.V2FlipX();
				isCollide = true;
			}
			if (1 - offsetX < viewportPos.x && dirVec.x > 0) {
				GetComponent<Rigidbody2D>().velocity = dirVec.V2FlipX();
				isCollide = true;
			}
			if (viewportPos.y < offsetY && dirVec.y < 0) {
				GetComponent<Rigidbody2D>().velocity = dirVec.V2FlipY();
				isCollide = true;
			}
			if (1 - offsetY < viewportPos.y && dirVec.y > 0) {
				GetComponent<Rigidbody2D>().velocity = dirVec.V2FlipY();
				isCollide = true;
			}
			if (isCollide) {
				AudioManager.Instance.PlaySE(collideSE);
			}
		}

	}

	protected override void OnTouchBegan (PointerEventData eventData) {
		burstCount--;
		AudioManager.Instance.PlaySE(collideSE);
	}


	void OnBecameInvisible(){
		isRemain = false;
		Destroy(this.gameObject, 3);
	}
}
