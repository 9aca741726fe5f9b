/*
 * Resizes the box collider every frame from the renderer's world bounds, dividing by local scale
 * to get local units. Objects with TSFarmerBigVegi get half their drawn width; others get a fixed
 * width and one extra unit of height.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class FarmerColliderBehaviour : MonoBehaviour {

	BoxCollider2D col;
	bool isBig;

	void Start (){
		col = GetComponent<BoxCollider2D> ();
		isBig = GetComponent<TSFarmerBigVegi> () ? true : false;
	}

	void Update (){
		// A zero scale is skipped so the divisions below never divide by zero.
		if (transform.localScale.x != 0 && transform.localScale.y != 0) {
			if (isBig) {
				col.size = new Vector2 (0.5f * GetComponent<Renderer> ().bounds.size.x / transform.localScale.x, GetComponent<Renderer> ().bounds.size.y / transform.localScale.y);
			} else {
				col.size = new Vector2(2 / transform.localScale.x, 1 + GetComponent<Renderer> ().bounds.size.y / transform.localScale.y);
			}
		}
	}
}
