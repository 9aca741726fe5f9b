using UnityEngine;
using UnityEngine.EventSystems;

public class CookDish : MonoBehaviour {

	private ActiveObjectSelector aos;

	// Use this for initialization
	void Start () {
		aos = GetComponent<ActiveObjectSelector> ();
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Selects a child by index through the shared selector, with no range check here.
	/// </summary>
	public void ChangePose(int index){
		aos.SelectObjectByIndex (index);
	}
}
