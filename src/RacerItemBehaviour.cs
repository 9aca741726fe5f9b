/*
 * Holds the factor that TSRacerPlayer multiplies raceSpeed by when this item is picked up.
 */
using UnityEngine;

public class RacerItemBehaviour : MonoBehaviour {

	public float speedEffect;
}
