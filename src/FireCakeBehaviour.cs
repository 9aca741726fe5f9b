/*
 * A building whose flames all stay in place with no rescuees, and which hands its confetti emitter
 * prefab to the scene for the cake result.
 */
using UnityEngine;

public class FireCakeBehaviour : FireBuildBehaviour {
	[SerializeField]
	private GameObject confettiEmitter;

	protected override void Setting(){
		foreach(FireFlameBehaviour flame in GetComponentsInChildren<FireFlameBehaviour>()){
			flameList.Add(flame);
		}
	}

	public GameObject GetConfettiEmitter(){
		return confettiEmitter;
	}
}
