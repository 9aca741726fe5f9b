using UnityEngine;

/// <summary>
/// Copies the world position every frame; followObj must be set.
/// </summary>
public class PositionFollower : MonoBehaviour {
	public Transform followObj;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		this.transform.position = followObj.position;
	}
}
