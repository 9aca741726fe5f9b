using UnityEngine;
using System.Collections.Generic;

public class GasOrderFukidashi : MonoBehaviour {

	ActiveObjectSelector aos;
	// Use this for initialization
	void Start () {
		aos = GetComponent<ActiveObjectSelector>();
		List<GameObject> list = new List<GameObject>();
		// Only direct children that carry a GasOrderSign become choices for the selector.
		foreach(Transform child in this.transform) {
			GasOrderSign sign = child.gameObject.GetComponent<GasOrderSign>();
			if(sign) list.Add(sign.gameObject);
		}
		aos.objArray = list.ToArray();
	}
	
	// Update is called once per frame
	void Update () {
	}

}
