/*
 * Adds GameObject extension methods. SetActiveSprite turns the SpriteRenderer and Collider2D
 * components on the object and its children on or off, leaving the GameObject itself active.
 * SetActiveTS sets isEnabled on a TSElement when one is present.
 */
using UnityEngine;

public static class SpriteActivator {

	static public void SetActiveSprite(this GameObject obj, bool active){

		// A null object is ignored.
		if(obj != null){
			foreach(SpriteRenderer sr in obj.GetComponentsInChildren<SpriteRenderer>())
			{
				sr.enabled = active;
			}
			foreach(Collider2D collider in obj.GetComponentsInChildren<Collider2D>())
			{
				collider.enabled = active;
			}
		}
	}
	
	static public void SetActiveTS(this GameObject obj, bool active){
		if( obj.GetComponent<TSElement>() != null ){
			obj.GetComponent<TSElement>().isEnabled = active;
		}
	}
}
