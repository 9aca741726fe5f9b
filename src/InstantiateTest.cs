/*
 * Spawns one copy of mask each time the space bar is pressed.
 */
using UnityEngine;

public class InstantiateTest : MonoBehaviour {

    public GameObject mask;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // True only in the frame the key goes down, so holding it spawns once.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Instantiate(mask);
        }

	}
}
