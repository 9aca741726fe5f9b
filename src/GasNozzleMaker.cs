/*
 * Builds a nozzle and a hose as children of this object at start. It then creates the four
 * control-point objects for the hose curve and hands them to the hose's GasHoseRenderer, which
 * draws the line between nozzle and hose.
 */
using UnityEngine;

public class GasNozzleMaker : MonoBehaviour {

	public GameObject nozzlePrefab;
	public GameObject hosePrefab;
	public GameObject madeNozzleObj;

	// Use this for initialization
	void Start () {
		Debug.Log("NozzleMaker Start");
		GameObject nozzle = Instantiate(nozzlePrefab);
		// The nozzle prefab must contain a child named anchor; its position seeds the curve's
		// start.
		Transform nozzleAnchor = nozzle.transform.Find("anchor");
		nozzle.transform.position = this.transform.position + Vector3.down*3f;
		nozzle.transform.parent = this.transform;
		madeNozzleObj = nozzle;

		GameObject hose = Instantiate(hosePrefab);
		hose.transform.position = this.transform.position;
		hose.transform.parent = this.transform;

		GameObject startVert = new GameObject();
		GameObject subVert1 = new GameObject();
		GameObject subVert2 = new GameObject();
		GameObject endVert = new GameObject();
		startVert.name = "startVert"; subVert1.name = "subVert1"; subVert2.name = "subVert2"; endVert.name = "endVert";
		
		startVert.transform.position = nozzleAnchor.position;
		subVert1.transform.position = nozzleAnchor.position + Vector3.up * 1f;
		// Start points are parented to the nozzle so they move with it, while the end points stay
		// with the hose.
		startVert.transform.parent = subVert1.transform.parent = nozzle.transform;

		endVert.transform.position = hose.transform.position; // grobal
		subVert2.transform.position = hose.transform.position + Vector3.down * 1f;
		endVert.transform.parent = subVert2.transform.parent = hose.transform;

		// The hose prefab must carry a GasHoseRenderer. Its Start records sPosObj and subVert2 as
		// rest positions, so these links must be set before it runs.
		GasHoseRenderer hoseLine = hose.GetComponent<GasHoseRenderer>();
		hoseLine.sPosObj = startVert.transform;
		hoseLine.subVert1 = subVert1.transform;
		hoseLine.subVert2 = subVert2.transform;
		hoseLine.ePosObj = endVert.transform;
	}

}
