/*
 * A touch starts the walk sequence and plays one of three sounds at random. From then on, every
 * physics step in which the sequence has finished moves the bread by dirVec and replays it, so it
 * advances one step per animation cycle. Once no camera renders it, the bread clears isRemain and
 * is destroyed five seconds later.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class TSBakeryItemLooper : TSBakeryItem {
	SequencialObjectController soc;
	[SerializeField]
	Vector2 dirVec = default(Vector2);
	bool isActive;

	protected override void Setting () {
		soc = GetComponent<SequencialObjectController>();
	}

	protected void FixedUpdate() {
		if (isActive && !soc.isPlaying) {
			transform.position += (Vector3)dirVec;
			soc.PlayCurrentSequence();
		}
	}

	protected override void OnTouchBegan (PointerEventData eventData) {
		soc.PlaySequence("walk");
		isActive = true;

		// Integer Random.Range excludes the upper bound, giving 0, 1 or 2.
		switch (Random.Range(0, 3)) {
			case 0:
				AudioManager.Instance.PlaySE("Bakery/heko");
				break;
			case 1:
				AudioManager.Instance.PlaySE("Bakery/hekoheko");
				break;
			case 2:
				AudioManager.Instance.PlaySE("Bakery/hekohekoheko");
				break;
		}
	}

	void OnBecameInvisible(){
		isRemain = false;
		Destroy(this.gameObject, 5);
	}
}
