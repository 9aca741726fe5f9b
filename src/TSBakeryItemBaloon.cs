/*
 * Each touch adds 0.3 to the balloon's target scale and sets its touch scale 5% above that. The
 * tenth touch plays the burst, clears isRemain and destroys the balloon one second later.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TSBakeryItemBaloon : TSBakeryItem {
	TSScaleSnap tsss;
	TSScaleBegin tssb;
	SequencialObjectController soc;

	int burstCount = 10;

	protected override void Setting () {
		soc = GetComponent<SequencialObjectController>();
		tsss = GetComponent<TSScaleSnap>();
		tssb = GetComponent<TSScaleBegin>();
	}
	protected override void OnTouchBegan (PointerEventData eventData) {
		burstCount--;
		tsss.tgtScale += 0.3f;
		tssb.defScale = tsss.tgtScale * 1.05f;
		if (burstCount == 0) {
			soc.PlaySequence("burst");
			AudioManager.Instance.PlaySE("Bakery/baloon_burst");
			isRemain = false;
			Destroy(this.gameObject, 1);
		}
	}
}
