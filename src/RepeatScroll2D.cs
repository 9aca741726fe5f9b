/*
 * Wraps a sprite by tileNum sprite sizes once its centre goes half a sprite past an edge of the
 * main camera's view; the movement itself comes from elsewhere. Start overwrites the four edge
 * fields from the camera and fills a zero width or height from the sprite bounds.
 */
using UnityEngine;
//原点を画面中央においてある場合。
public class RepeatScroll2D : MonoBehaviour {
	public float screenLeft;
	public float screenTop;
	public float screenRight;
	public float screenBottom;
	public float myWidth;
	public float myHeight;
	public float tileNum = 2.0f;
	public bool RepeatedToMessage;
	// Use this for initialization
	void Start () {
		Vector2 pLeftTop = Camera.main.ViewportToWorldPoint(new Vector2(0f, 1f));
		Vector2 pRightBottom = Camera.main.ViewportToWorldPoint(new Vector2(1f, 0f));
		screenLeft = pLeftTop.x;
		screenTop = pLeftTop.y;
		screenRight = pRightBottom.x;
		screenBottom = pRightBottom.y;
		SpriteRenderer sr = this.GetComponent<SpriteRenderer> ();
		if (sr != null) {
			if (myWidth == 0f) {
				myWidth = sr.bounds.size.x;
			}
			if (myHeight == 0f) {
				myHeight = sr.bounds.size.y;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		Vector2 p = transform.position;
		bool is_repeated = false;
		// Each test uses the position read before any shift, so one frame can wrap on both axes
		// and still send Repeated once; e.g. width 4 and tileNum 2 shift by 8.
		if (p.x < screenLeft - myWidth * 0.5f) {
			transform.position += new Vector3 (myWidth * tileNum, 0, 0);
			is_repeated = true;
		}
		if (p.x > screenRight + myWidth * 0.5f) {
			transform.position -= new Vector3 (myWidth * tileNum, 0, 0);
			is_repeated = true;
		}
		if (p.y > screenTop + myHeight * 0.5f) {
			transform.position -= new Vector3 (0, myHeight * tileNum, 0);
			is_repeated = true;
		}
		if (p.y < screenBottom - myHeight * 0.5f) {
			transform.position += new Vector3 (0, myHeight * tileNum, 0);
			is_repeated = true;
		}
		if (is_repeated && RepeatedToMessage) {
			this.gameObject.SendMessage("Repeated");
		}
	}
}
