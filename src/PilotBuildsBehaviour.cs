/*
 * Moves a background building toward the viewer as the plane flies. Each frame progress grows by
 * the manager's dirSpeed, and its share of 2500 drives position, scale and colour; the object is
 * destroyed once that share passes 1.
 */
using UnityEngine;

public class PilotBuildsBehaviour : MonoBehaviour {
	private PilotStateManager sm;
	[SerializeField]
	private float progress;

	[SerializeField]
	Color farColor;
	[SerializeField]
	Color nearColor;
	[SerializeField]
	EaserEase _ease;

	private Vector3 defPos;

	private float amp = 5;
	private float progressMax = 2500;

	[SerializeField]
	private bool existOnAwake = false;

	void Start(){
		sm = FindObjectOfType<PilotStateManager>();

		this.defPos = transform.localPosition;

		// Objects already in the scene keep their sprite colour until the first Update.
		if (existOnAwake)
			return;

		foreach (var item in GetComponentsInChildren<SpriteRenderer>()) {
			item.color = Color.clear;
		}
	}
	
	// Update is called once per frame
	void Update () {
		this.progress += this.sm.dirSpeed;


		float prog = progress / progressMax;
		if ( prog > 1 ) {
			Destroy (gameObject);
		}
		UpdatePosition(prog);
		UpdateColor (prog);
	}

	private void UpdatePosition( float prog ){
		// InSine keeps early motion slow; by the end the object has dropped 13 units and doubled
		// in size.
		var scale = Easer.Ease (EaserEase.InSine, 0, 1, prog);
		this.transform.localPosition = this.defPos + Vector3.down * scale * 13;
		this.transform.localScale = Vector3.one * ( 1 + scale * 1 );
	}

	private void UpdateColor( float prog ){
		var tgtColor = this.nearColor * prog + this.farColor * ( 1 - prog );

		// Fades in over the first fifth of the trip: prog 0.1 gives alpha 0.5.
		tgtColor.a = Mathf.Clamp01 (prog *5);
		foreach (var item in GetComponentsInChildren<SpriteRenderer>()) {
			item.color = tgtColor;
		}
	}
}
