/*
 * Holds an animation sound and a moving flag, with empty Go and Stop hooks to override.
 */
using UnityEngine;

public class FarmerVegiAnimBehaviour : MonoBehaviour {

	public AudioClip animSound; // Garden sprite fluttering
	
	/// <summary>
	/// Starts true; nothing here changes it, so only subclasses alter what GetIsMoving reports.
	/// </summary>
	protected bool isMoving = true;
	
	public virtual void Go() {

	}
	
	public bool GetIsMoving() {
		return isMoving;
	}
	
	public virtual void Stop() {
		
    }
	
}
