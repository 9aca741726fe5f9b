/*
 * While the pot is grabbed, solos the first staged band member under the nozzle tip each frame;
 * otherwise it clears the solo.
 */
using UnityEngine;

public class TSFlowerPot : TSBehaviour
{
	protected FlowerStateManager fsm;
	[SerializeField] protected Transform nozzleTop;
	
	void Start () {
		fsm = FindObjectOfType<FlowerStateManager>();
	}
	
	// Update is called once per frame
	void Update () {
		/// spring music play if collide to pot 
		if(!isGrabbed) {
			fsm.SoloPlay(null);
			return;
		}
		RaycastHit2D[] hits;
		// A ray cast with zero direction acts as a point test at the nozzle tip.
		hits = Physics2D.RaycastAll(nozzleTop.position, Vector2.zero);
		foreach(RaycastHit2D target in hits)
		{	
			TSFlowerBand bandMember = target.collider.gameObject.GetComponent<TSFlowerBand>();
			if(bandMember != null && bandMember.myStage)
			{
				Debug.Log("col:"+target.collider.name);
				fsm.SoloPlay(bandMember);
				return;
			}
		}
		fsm.SoloPlay(null);
	}
}
