/*
 * A cake candle flame that uses sequences instead of the Animator: above scale 0.6 it plays the
 * big sequence with the big collider, otherwise the small ones.
 */
using UnityEngine;

public class FireCakeFlame : FireFlameBehaviour {
	private SequencialObjectController soc;
	[SerializeField]
	private Collider2D bigCol;
	[SerializeField]
	private Collider2D smallCol;

	protected override void Setting(){
		soc = GetComponent<SequencialObjectController>();
		steam = transform.GetComponentInChildren<ParticleSystem>();
		maxScale = Random.Range(0.5f,1);
		baseScale = 0;
		isDecreasingCount = 0;
	}

	protected override void ChangeFlame(){
		if(baseScale>0.6f){
			soc.PlaySequenceContinuity("big");
			bigCol.enabled=true;
			smallCol.enabled=false;
		}else{
			soc.PlaySequenceContinuity("small");
			bigCol.enabled=false;
			smallCol.enabled=true;
		}
	}
}
