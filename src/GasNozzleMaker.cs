using UnityEngine;

public class GasNozzleMaker : MonoBehaviour {

	public GameObject nozzlePrefab;
	public GameObject hosePrefab;
	public GameObject madeNozzleObj;

	// Use this for initialization
	void Start () {
		Debug.Log("NozzleMaker Start");
		GameObject nozzle = (GameObject)Instantiate(nozzlePrefab);
		// The prefab needs a child named "anchor", where the hose attaches.
		Transform nozzleAnchor = nozzle.transform.Find("anchor");
		nozzle.transform.position = this.transform.position + Vector3.down*3f;
		nozzle.transform.parent = this.transform;
		madeNozzleObj = nozzle;

		GameObject hose = (GameObject)Instantiate(hosePrefab);
		hose.transform.position = this.transform.position;
		hose.transform.parent = this.transform;

		GameObject p0 = new GameObject();
		GameObject vt0 = new GameObject();
		GameObject vt1 = new GameObject();
		GameObject p1 = new GameObject();
		p0.name = "startVert"; vt0.name = "subVert1"; vt1.name = "subVert2"; p1.name = "endVert";
		
		p0.transform.position = nozzleAnchor.position;
		vt0.transform.position = nozzleAnchor.position + Vector3.up * 1f;
		// The start points are parented to the nozzle so the hose end follows it when dragged.
		p0.transform.parent = vt0.transform.parent = nozzle.transform;

		p1.transform.position = hose.transform.position; // grobal
		vt1.transform.position = hose.transform.position + Vector3.down * 1f;
		p1.transform.parent = vt1.transform.parent = hose.transform;

		GasHoseRenderer hoseLine = hose.GetComponent<GasHoseRenderer>();
		hoseLine.sPosObj = p0.transform;
		hoseLine.subVert1 = vt0.transform;
		hoseLine.subVert2 = vt1.transform;
		hoseLine.ePosObj = p1.transform;
	}

}
