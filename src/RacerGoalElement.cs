/*
 * Puts this object raceLength to the right of its starting spot; each Setting call works from the
 * cached spot, so calls never stack.
 */
using UnityEngine;

public class RacerGoalElement : MonoBehaviour {

	RacerStateManager sm;

	Vector3 defaultPos;

	// Use this for initialization
	void Start () 
	{
		sm = FindObjectOfType<RacerStateManager>();
		defaultPos = transform.position;
		Setting();
	}

	public void Setting()
	{
		transform.position = defaultPos + (sm.raceLength * Vector3.right);
	}
}
