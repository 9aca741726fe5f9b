/*
 * Wraps a scrolling object around the screen edges so tiles repeat. When its local position passes
 * more than half its own size beyond an edge, it jumps by width or height times tileNum toward the
 * opposite side, and it can send "Repeated" to its own GameObject. Bounds and size left at zero
 * are filled in from the main camera and the SpriteRenderer.
 */
using UnityEngine;

public class RepeatScroll2DLocal : MonoBehaviour {
	public float	screenLeft;
	public float	screenTop;
	public float	screenRight;
	public float	screenBottom;
	public float	myWidth;
	public float	myHeight;
	public bool		RepeatedToMessage;
	public float tileNum = 2;

	// Use this for initialization
	private void Start () {
	
		// まずワールド座標での画面の端を計算
		var min = Camera.main.ViewportToWorldPoint(new Vector2(0f, 1f));
		// Viewport (0,1) is the top-left and (1,0) the bottom-right, so min supplies left and top
		// and max supplies right and bottom.
		var max = Camera.main.ViewportToWorldPoint(new Vector2(1f, 0f));

		// Zero means unset, so an edge meant to lie exactly at 0 is replaced by the camera value.
		if (screenLeft == 0f) {
			screenLeft = min.x;
		}
		if (screenTop == 0f) {
			screenTop = min.y;
		}
		if (screenRight == 0f) {
			screenRight = max.x;
		}
		if (screenBottom == 0f) {
			screenBottom = max.y;
		}

		SpriteRenderer	sr = GetComponent<SpriteRenderer>();
		if (sr != null) {
			if (myWidth == 0f) {
				myWidth = sr.bounds.size.x;
			}
			if (myHeight == 0f) {
				myHeight = sr.bounds.size.y;
			}
		}
	}

	private void Update() {
		
		// 現在位置を取得
		var pos = transform.localPosition;
		
		// pos を適宜修正
		var revised = false;
		// Example: width 10, tileNum 2, screenLeft -5; once x drops below -10 the object moves
		// +20. Every check uses pos as read before any move in this frame.
		if (pos.x < (screenLeft - myWidth * 0.5f)) {
			transform.localPosition += new Vector3(myWidth * tileNum, 0, 0);
			revised = true;
		}
		if (pos.x > (screenRight + myWidth * 0.5f)) {
			transform.localPosition -= new Vector3(myWidth * tileNum, 0, 0);
			revised = true;
		}

		
		if (pos.y > (screenTop + myHeight * 0.5f)) {
			transform.localPosition -= new Vector3(0, myHeight * tileNum, 0);
			revised = true;
		}
		if (pos.y < (screenBottom - myHeight * 0.5f)) {
			transform.localPosition += new Vector3(0, myHeight * tileNum, 0);
			revised = true;
		}
		
		// 位置を修正した場合、オブジェクトに通知
		if (revised && RepeatedToMessage) {
			gameObject.SendMessage("Repeated");
		}
		
	}
	
}
