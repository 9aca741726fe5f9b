/*
 * Moves this object toward a random collider tagged Fire_WaterCollision, skipping ones named
 * "ground" or "body_fire", aiming 0.5 above it. While set, it eases toward the target every frame.
 * When the index is out of range or the object is gone, it picks again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireTgtBehaviour : MonoBehaviour {
	public List<GameObject>	tgt;

	public bool	isSet;

	public int tgtNumber = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (isSet) {
			if (tgtNumber < tgt.Count && tgt [tgtNumber] != null) {
				if (tgt.Count != 0) {
					Vector3 tgtPos = tgt [tgtNumber].transform.position;
					tgtPos.y += 0.5f;
					GetComponent<EaserMove> ().EaseMove (tgtPos);
				}
			} else {
				PickRandomTgt ();
			}
		}
	}

	public void SetRandomTgt(){
		PickRandomTgt ();
		isSet = true;
	}

	public void ReleaseTgt(){
		isSet = false;
	}

	private void PickRandomTgt(){
		// The list is rebuilt each time. With no candidates the old index stays, so the next frame
		// picks again.
		tgt.Clear ();

		GameObject[] candidates =  GameObject.FindGameObjectsWithTag("Fire_WaterCollision");
		foreach (GameObject g in candidates) {
			if (g.name != "ground" && g.name != "body_fire") {
				tgt.Add (g);
			}
		}

		if (tgt.Count != 0) {
			// Integer Range leaves out the top bound, giving 0 to Count-1.
			tgtNumber = Random.Range (0, tgt.Count);
		}
	}
}
