using UnityEngine;
using System.Collections.Generic;

public class GasHoseRenderer : CubicBezierLineRenderer {
	
	Vector3 nozzleDefPos;
	Vector3 v2DefPos;
	
	// Use this for initialization
	void Start () {

		// The rest positions are taken at start and used as the zero point for stretching the
		// hose.
		nozzleDefPos = sPosObj.position;
		v2DefPos = subVert2.position;

		line.sortingLayerName = "Foreground";
		line.sortingOrder = 0;


		isRefilling = false;
		moveIntavalCount = 0;
		efxList = new List<GasHoseEffect>();
	}

	
	protected override void GetVertPosition() {
		base.GetVertPosition();
		float dist = Vector3.Distance(nozzleDefPos, sPos);
		// The hose bulges more the farther the nozzle is dragged; e.g. 10 units of drag puts the
		// control point 4 units up.
		subVert1.localPosition = Vector3.up * (2f+ (dist*0.2f));
		subVert2.position = new Vector3(ePos.x, v2DefPos.y - dist);
	}


	public bool isRefilling;
	int efxIntervalCount;
	public GameObject efxPrefab;
	List<GasHoseEffect> efxList;
	int moveIntavalCount;
	protected override void RenderLine() {
		base.RenderLine();
		if(isRefilling) {
			// Spawns a fuel blob every 10th render while refilling.
			if((++efxIntervalCount) == 10) {
				GameObject e = Instantiate(efxPrefab);
				e.transform.position = sPos;
				efxList.Add(e.GetComponent<GasHoseEffect>());
				efxIntervalCount = 0;
				e.GetComponent<GasHoseEffect>().progress = LineVertNum-1;
			}
		}
		if(efxList.Count > 0) {
			// Blobs step one vertex every second render; the reverse loop keeps the indices valid
			// while items are removed.
			if((++moveIntavalCount)%2==0) {
				for(int i = efxList.Count-1; i >= 0; i--) {
					GasHoseEffect e = efxList[i];
					if((--e.progress) > 0) {
						e.transform.position = vertList[e.progress];
					} else {
						efxList.Remove(e);
						Destroy(e.gameObject);
					}
				}
			}
		}
		if(!line.enabled) {
			line.enabled = true;
		}
	}
}
