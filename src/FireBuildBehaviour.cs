/*
 * Runs one building in the fire scene. Start collects the child flames, shuffles them and replaces
 * the first ones with rescuees from rescueePrefabArray. Update then sets isDone once no flame or
 * rescuee still reports isRemain.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireBuildBehaviour : MonoBehaviour {
	public GameObject flamePrefab;
	public GameObject[] rescueePrefabArray;
	public bool isDone;

	protected List<FireFlameBehaviour> flameList = new List<FireFlameBehaviour>();
	private List <FireRescueeSprite> rescueeList = new List<FireRescueeSprite>();

	void Start() {
		Setting();
	}

	protected virtual void Setting(){
		foreach(FireFlameBehaviour flame in GetComponentsInChildren<FireFlameBehaviour>()){
			flameList.Add(flame);
		}

		flameList.ShuffleList ();

		// Each rescuee takes the place of one shuffled flame, so the array must not hold more
		// prefabs than there are child flames.
		for(int i = 0; i < rescueePrefabArray.Length; i++){
			GameObject rescuee = Instantiate(rescueePrefabArray[i],flameList[i].transform.position,Quaternion.identity);
			rescuee.transform.parent=transform;
			rescueeList.Add(rescuee.GetComponent<FireRescueeSprite>());

			Destroy(flameList[i].gameObject);
		}
	}

	void Update() {
		if(isDone)
			return;

		CheckDone();
	}

	protected void CheckDone(){
		bool done = true;

		foreach(FireFlameBehaviour flame in flameList){
			// Destroyed flames compare equal to null and count as done.
			if(flame!=null)
				if(flame.isRemain)
					done = false;
		}
		foreach(FireRescueeSprite rescuee in rescueeList){
			if(rescuee.isRemain)
				done = false;
		}

		isDone = done;
	}
}
