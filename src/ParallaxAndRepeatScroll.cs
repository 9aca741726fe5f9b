/*
 * Moves a sprite by moveRate times each frame's movement of moveTgt, which gives parallax. It also
 * shifts the sprite by the full tiled span once it leaves a band around the camera view. Start
 * reads the view edges from the main camera and the sprite size, then derives how far past each
 * edge the sprite may go. Update moves, wraps on at most one axis per frame and can send Repeated.
 */
using UnityEngine;
[RequireComponent(typeof(SpriteRenderer))]
public class ParallaxAndRepeatScroll : MonoBehaviour {

	public Transform moveTgt;
	Vector3 prevTgtPos;
	public float moveRate = 1.0f;
	float screenLeft;
	float screenTop;
	float screenRight;
	float screenBottom;
	public float myWidth;
	public float myHeight;
	public float tileNumH = 1.0f;
	public float tileNumV = 1.0f;
	float widthLimit, heightLimit;
	public bool RepeatedToMessage;
	// Use this for initialization
	void Start () {
		prevTgtPos = moveTgt.position;
		Vector2 pLeftTop = Camera.main.ViewportToWorldPoint (new Vector2 (0f, 1f));
		Vector2 pRightBottom = Camera.main.ViewportToWorldPoint (new Vector2 (1f, 0f));
		screenLeft = pLeftTop.x;
		screenTop = pLeftTop.y;
		screenRight = pRightBottom.x;
		screenBottom = pRightBottom.y;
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
		// Taking at least one tile keeps the limit at half a tile or more, e.g. 3 tiles of 2 on a
		// screen of 10: 6 - 10 = -4 becomes 2, limit 1.
		hoseiX = Mathf.Max (myWidth, hoseiX);
		widthLimit = hoseiX - myWidth * 0.5f;
		float allHeight = myHeight * tileNumV;
		float screenHeight = screenTop - screenBottom;
		float hoseiY = allHeight - screenHeight;
		hoseiY = Mathf.Max (myHeight, hoseiY);
		heightLimit = hoseiY - myHeight * 0.5f;
	}

	// Update is called once per frame
	void Update () {
		var nPos = transform.position + (moveTgt.position - prevTgtPos) * moveRate;
		bool repeated = false;
		// Only the first edge that matches wraps in a frame, checking x before y; the shift of
		// myWidth times tileNumH moves the tile to the far end of the tiled row.
		if (nPos.x < screenLeft - widthLimit) {
			transform.position = nPos + new Vector3 (myWidth * tileNumH, 0, 0);
			repeated = true;
		}
		else if (nPos.x > screenRight + widthLimit) {
			transform.position = nPos - new Vector3 (myWidth * tileNumH, 0, 0);
			repeated = true;
		}
		else if (nPos.y > screenTop + heightLimit) {
			transform.position = nPos - new Vector3 (0, myHeight * tileNumV, 0);
			repeated = true;
		}
		else if (nPos.y < screenBottom - heightLimit) {
			transform.position = nPos + new Vector3 (0, myHeight * tileNumV, 0);
			repeated = true;
		}
		else {
			transform.position = nPos;
		}
		// Refreshing prevTgtPos every frame keeps each delta to one frame's movement.
		prevTgtPos = moveTgt.position;
		if (repeated && RepeatedToMessage) {
			this.gameObject.SendMessage("Repeated");
		}
	}
}
