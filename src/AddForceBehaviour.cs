/*
 * Applies force to the Rigidbody2D as an impulse scaled by its mass, so the change in velocity
 * equals force for any mass.
 */
using UnityEngine;

public class AddForceBehaviour : MonoBehaviour {
	public Vector2 force;

	public void AddForce () {
		this.GetComponent<Rigidbody2D> ().AddForce (force * this.GetComponent<Rigidbody2D> ().mass,ForceMode2D.Impulse);
	}
}
