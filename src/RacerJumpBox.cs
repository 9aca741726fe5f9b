/*
 * Empty marker component; a trigger contact with its object makes TSRacerPlayer jump.
 */
using UnityEngine;

public class RacerJumpBox : MonoBehaviour {

}
