/*
 * Marker the state manager looks up to reach the siren's sequence controller.
 */
using UnityEngine;

public class FireFighterSiren : MonoBehaviour {
}
