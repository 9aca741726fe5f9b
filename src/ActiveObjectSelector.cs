/*
 * Keeps at most one GameObject from objArray active and tracks it in curObj and curObjIndex. Start
 * hides every entry, shows the one equal to defaultObj and records its slot, then may replace it
 * with a random pick. Each select method hides the current object before it shows its target.
 */
using UnityEngine;
using System;
public class ActiveObjectSelector : MonoBehaviour {
	public GameObject[] objArray;
	public int curObjIndex{
		get;
		private set;
	}
	[HideInInspector]
	public GameObject curObj;
	public GameObject defaultObj;
	public bool awakeToRandomSelect;

	void Start () {
		for (int i = 0; i < objArray.Length; i++) {
			GameObject obj = objArray [i];
			obj.SetActive (false);
			if (obj == defaultObj) {
				curObj = defaultObj;
				curObj.SetActive (true);
				// If defaultObj is not in the array, curObj stays null and curObjIndex keeps its
				// default of 0.
				curObjIndex = i;
			}
		}
		if (awakeToRandomSelect) {
			SelectObjectRandom ();
		}
	}
	public void InactiveAll(){
		foreach (GameObject obj in objArray) {
			obj.SetActive (false);
		}
	}
	public void SelectObjectByIndex(int index){
		var tgt = objArray [index];
		if (tgt != null) {
			if (curObj != null) {
				curObj.SetActive (false);
			}
			curObj = tgt;
			curObj.SetActive (true);
			curObjIndex = index;
		}
	}
	public void SelectObjectByName(string name){
		Debug.Log ("selectObject:" + name);
		GameObject tgt = null;
		int index = -1;
		for (int i = 0; i < objArray.Length; i++) {
			GameObject obj = objArray [i];
			// The loop has no break, so with duplicate names the last match wins; no match leaves
			// the selection unchanged.
			if (obj.name == name) {
				tgt = obj;
				index = i;
			}
		}
		if (tgt != null) {
			if (curObj != null) {
				curObj.SetActive (false);
			}
			curObj = tgt;
			curObj.SetActive (true);
			curObjIndex = index;
		}
	}
	public void SelectNextObject(){
		// Wraps past the end, e.g. index 2 of 3 goes to 0.
		curObjIndex = (curObjIndex + 1) % objArray.Length;
		var tgt = objArray [curObjIndex];
		if (tgt != null) {
			if (curObj != null) {
				curObj.SetActive (false);
			}
			curObj = tgt;
			curObj.SetActive (true);
		}
	}
	public void SelectObjectRandom(){
		int i = UnityEngine.Random.Range (0, objArray.Length);
		// Int Range excludes its upper bound, so i is a valid slot; it is redrawn until it differs
		// from the current slot unless there is only one entry.
		while(objArray.Length > 1 && curObjIndex == i) {
			i = UnityEngine.Random.Range (0, objArray.Length);
		}
		var tgt = objArray [i];
		if (tgt != null) {
			if (curObj != null) {
				curObj.SetActive (false);
			}
			curObj = tgt;
			curObj.SetActive (true);
			curObjIndex = i;
		}
	}
}
