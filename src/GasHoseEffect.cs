/*
 * Holds an effect's current vertex index along the hose line.
 */
using UnityEngine;

public class GasHoseEffect : MonoBehaviour {

	public int progress;
}
