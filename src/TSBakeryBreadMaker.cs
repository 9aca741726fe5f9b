/*
 * A drag places the start marker at the touch-down point and moves the end marker with the finger.
 * On release both markers are parked 50 units to the right, and the state manager checks whether
 * the guide's dots are all cleared.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSBakeryBreadMaker : TSBehaviour {
	BakeryStateManager sm;
	[SerializeField]
	Transform startObject = default(Transform);
	[SerializeField]
	Transform endObject = default(Transform);

	/// <summary>
	/// Parking spot for both markers between drags.
	/// </summary>
	Vector3 outPos = Vector3.right * 50;

	void Start () {
		sm = FindObjectOfType<BakeryStateManager>();
	}

	protected override void OnTouchBegan (PointerEventData eventData) {
		startObject.position = eventData.GetWorldPosition();
	}

	protected override void OnTouchMove (PointerEventData eventData) {
		endObject.position = eventData.GetWorldPosition();
	}

	protected override void OnTouchEnd (PointerEventData eventData) {
		endObject.position = outPos;
		startObject.position = outPos;

		sm.CheckGuideRemain();
	}
}
