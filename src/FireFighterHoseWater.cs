/*
 * Marker component: flames touching an object that carries it are doused at the hose's water
 * power.
 */
using UnityEngine;

public class FireFighterHoseWater : MonoBehaviour {
}
