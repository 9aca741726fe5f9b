/*
 * Bends a hose curve according to how far its start point has moved from its starting position.
 * While refilling, it spawns effect objects that step down the line's vertex list until they reach
 * index zero, where they are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GasHoseRenderer : CubicBezierLineRenderer {
	
	Vector3 nozzleDefPos;
	Vector3 subVert2DefPos;
	
	// Use this for initialization
	void Start () {

		nozzleDefPos = sPosObj.position;
		subVert2DefPos = subVert2.position;

		line.sortingLayerName = "Foreground";
		line.sortingOrder = 0;


		isRefilling = false;
		moveIntervalCount = 0;
		efxList = new List<GasHoseEffect>();
	}

	
	protected override void GetVertPosition() {
		base.GetVertPosition();
		float dist = Vector3.Distance(nozzleDefPos, sPos);
		// The control points stretch with distance: if the start moves 5 units, subVert1 sits 3 up
		// and subVert2 drops 5 below its rest height at the end's x.
		subVert1.localPosition = Vector3.up * (2f+ (dist*0.2f));
		subVert2.position = new Vector3(ePos.x, subVert2DefPos.y - dist);
	}


	public bool isRefilling;
	int efxIntervalCount;
	public GameObject efxPrefab;
	List<GasHoseEffect> efxList;
	int moveIntervalCount;
	protected override void RenderLine() {
		base.RenderLine();
		if(isRefilling) {
			// A new effect spawns every tenth render call while refilling.
			if((++efxIntervalCount) == 10) {
				GameObject efx = Instantiate(efxPrefab);
				efx.transform.position = sPos;
				efxList.Add(efx.GetComponent<GasHoseEffect>());
				efxIntervalCount = 0;
				efx.GetComponent<GasHoseEffect>().progress = LineVertNum-1;
			}
		}
		if(efxList.Count > 0) {
			// Effects advance one vertex every second call; iterating backward lets Remove run
			// inside the loop.
			if((++moveIntervalCount)%2==0) {
				for(int i = efxList.Count-1; i >= 0; i--) {
					GasHoseEffect efx = efxList[i];
					if((--efx.progress) > 0) {
						efx.transform.position = vertList[efx.progress];
					} else {
						efxList.Remove(efx);
						Destroy(efx.gameObject);
					}
				}
			}
		}
		if(!line.enabled) {
			line.enabled = true;
		}
	}
}
