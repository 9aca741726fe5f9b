/*
 * On Setting, moves this object intervalLength times its ParallaxMove moveRate to the right of its
 * starting spot; without a ParallaxMove it stays put.
 */
using UnityEngine;

public class RacerStartElement : MonoBehaviour {

	RacerStateManager sm;


	Vector3 defaultPos;
	ParallaxMove pm;

	// Use this for initialization
	void Start () 
	{
		sm = FindObjectOfType<RacerStateManager>();
		defaultPos = transform.position;
		pm = GetComponent<ParallaxMove>();
	}

	public void Setting()
	{
		if (pm)
		{

		transform.position = defaultPos + (sm.intervalLength * Vector3.right * pm.moveRate);
		}
	}
}
