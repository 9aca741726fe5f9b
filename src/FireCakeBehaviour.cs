using UnityEngine;

public class FireCakeBehaviour : FireBuildBehaviour {
	[SerializeField]
	private GameObject confettiEmitter;

	/// <summary>
	/// Unlike the base, no flames are swapped for rescuees and the list is not shuffled.
	/// </summary>
	protected override void Setting(){
		foreach(FireFlameBehaviour flbv in GetComponentsInChildren<FireFlameBehaviour>()){
			flameList.Add(flbv);
		}
	}

	public GameObject GetConfettiEmitter(){
		return confettiEmitter;
	}
}
