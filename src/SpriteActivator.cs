using UnityEngine;

public static class SpriteActivator {

	/// <summary>
	/// Affects every SpriteRenderer and Collider2D below obj, including itself; null is ignored.
	/// </summary>
	static public void SetActiveSprite(this GameObject obj, bool b){

		if(obj != null){
			foreach(SpriteRenderer sr in obj.GetComponentsInChildren<SpriteRenderer>())
			{
				sr.enabled = b;
			}
			foreach(Collider2D c2 in obj.GetComponentsInChildren<Collider2D>())
			{
				c2.enabled = b;
			}
		}
	}
	
	static public void SetActiveTS(this GameObject obj, bool b){
		if( obj.GetComponent<TSElement>() != null ){
			obj.GetComponent<TSElement>().isEnabled = b;
		}
	}
}
