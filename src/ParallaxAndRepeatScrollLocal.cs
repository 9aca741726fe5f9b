/*
 * Local-space parallax wrap: localPosition moves by moveRate times moveTgt's movement and wraps by
 * the tiled span beyond the screen edges. Edges set in the Inspector are kept and only the zero
 * ones are filled from the main camera. Without moveTgt the sprite stays put but can still wrap.
 * The work runs in FixedUpdate, so there is one step per physics tick.
 */
using UnityEngine;
[RequireComponent(typeof(SpriteRenderer))]
public class ParallaxAndRepeatScrollLocal : MonoBehaviour {

	public Transform moveTgt;
	Vector3 prevTgtPos;
	public float moveRate = 1.0f;
	[SerializeField] float screenLeft;
	[SerializeField] float screenTop;
	[SerializeField] float screenRight;
	[SerializeField] float screenBottom;
	public float myWidth;
	public float myHeight;
	public float tileNumH = 1.0f;
	public float tileNumV = 1.0f;
	float widthLimit, heightLimit;
	public bool RepeatedToMessage;
	// Use this for initialization
	void Start () {
		if (moveTgt != null) {
			prevTgtPos = moveTgt.position;
		}
		Vector2 pLeftTop = Camera.main.ViewportToWorldPoint (new Vector2 (0f, 1f));
		Vector2 pRightBottom = Camera.main.ViewportToWorldPoint (new Vector2 (1f, 0f));
		// Zero counts as unset, so an edge that is meant to sit exactly at 0 is replaced by the
		// camera's edge.
		if (screenLeft == 0f) {
			screenLeft = pLeftTop.x;
		}
		if (screenTop == 0f) {
			screenTop = pLeftTop.y;
		}
		if (screenRight == 0f) {
			screenRight = pRightBottom.x;
		}
		if (screenBottom == 0f) {
			screenBottom = pRightBottom.y;
		}
		SpriteRenderer sr = this.GetComponent<SpriteRenderer> ();
		if (myWidth == 0f && sr != null) {
			myWidth = sr.bounds.size.x;
		}
		if (myHeight == 0f && sr != null) {
			myHeight = sr.bounds.size.y;
		}
		float allWidth = myWidth * tileNumH;
		float screenWidth = screenRight - screenLeft;
		float hoseiX = allWidth - screenWidth;
		hoseiX = Mathf.Max (myWidth, hoseiX);
		// E.g. a tile width of 2 with 5 tiles on a screen of 6 gives 10 - 6 = 4, so the limit is
		// 4 - 1 = 3.
		widthLimit = hoseiX - myWidth * 0.5f;
		float allHeight = myHeight * tileNumV;
		float screenHeight = screenTop - screenBottom;
		float hoseiY = allHeight - screenHeight;
		hoseiY = Mathf.Max (myHeight, hoseiY);
		heightLimit = hoseiY - myHeight * 0.5f;
	}

	void FixedUpdate () {
		// moveTgt's world-space movement is added to a local position, so with a scaled or rotated
		// parent the step seen on screen differs from moveTgt's.
		var nPos =(moveTgt != null)? transform.localPosition + (moveTgt.position - prevTgtPos) * moveRate : transform.localPosition;
		bool repeated = false;
		// As in the world version, at most one wrap happens per tick, with the x edges tested
		// before y.
		if (nPos.x < screenLeft - widthLimit) {
			transform.localPosition = nPos + new Vector3 (myWidth * tileNumH, 0, 0);
			repeated = true;
		}
		else if (nPos.x > screenRight + widthLimit) {
			transform.localPosition = nPos - new Vector3 (myWidth * tileNumH, 0, 0);
			repeated = true;
		}
		else if (nPos.y > screenTop + heightLimit) {
			transform.localPosition = nPos - new Vector3 (0, myHeight * tileNumV, 0);
			repeated = true;
		}
		else if (nPos.y < screenBottom - heightLimit) {
			transform.localPosition = nPos + new Vector3 (0, myHeight * tileNumV, 0);
			repeated = true;
		}
		else {
			transform.localPosition = nPos;
		}
		if (moveTgt != null) {
			prevTgtPos = moveTgt.position;
		}

		if (repeated && RepeatedToMessage) {
			this.gameObject.SendMessage("Repeated");
		}
	}
}
