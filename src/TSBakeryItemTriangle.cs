/*
 * Each touch, or a drag entering the triangle, restarts a damped swing of its child
 * bread_tri_trianggle_Parent about the Z axis. The swing lasts animSeconds and ends at zero. After
 * touchLimit touches, FalseIsRemain runs animSeconds later, clears isRemain and destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.EventSystems;

public class TSBakeryItemTriangle : TSBakeryItem {
	[SerializeField]
	float amp;
	[SerializeField]
	float freq;
	[SerializeField]
	float damp;
	[SerializeField]
	float animSeconds;
	[SerializeField]
	int touchLimit;
	[SerializeField]
	AudioClip touchSE = default(AudioClip);

	GameObject thisParent;

	protected override void Setting () {
		thisParent = gameObject.transform.FindChild("bread_tri_trianggle_Parent").gameObject;
	}

	protected override void OnTouchBegan (PointerEventData eventData) {
		TriangleAnim();
	}

	protected override void OnTouchEnter (PointerEventData eventData) {
		TriangleAnim();
	}

	void TriangleAnim() {
		touchLimit--;
		if (touchLimit <= 0) {
			Invoke("FalseIsRemain", animSeconds);
		}
		// Stops the running swing by name before starting it again, so a new touch restarts from
		// zero instead of running two swings.
		StopCoroutine("TriangleCoroutine");
		StartCoroutine("TriangleCoroutine");
		AudioManager.Instance.PlaySE(touchSE);
	}

	IEnumerator TriangleCoroutine (){
		float _t = 0;
		thisParent.transform.eulerAngles = Vector3.zero;
		while (_t < animSeconds) {
			thisParent.transform.eulerAngles 
				= Vector3.forward * amp * Mathf.Exp(-damp * _t) * Mathf.Cos(_t * Mathf.PI * freq);
			_t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		thisParent.transform.eulerAngles = Vector3.zero;
		

	}

	void FalseIsRemain(){
		// Stops the swing before destroying the object.
		StopCoroutine("TriangleCoroutine");
		gameObject.GetComponent<TSBakeryItem>().isRemain = false;
		Destroy(gameObject);
	}
}
