using UnityEngine;

public class IdolStateManager : MonoBehaviour {

    /// <summary>
    /// Colors for the stage lights.
    /// </summary>
    public Color[] lightColors;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
