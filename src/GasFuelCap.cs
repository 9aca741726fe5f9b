/*
 * Shows the open-cap sprite while any nozzle top is within 4 units during the SELECT state, and
 * plays a switch sound when the cap opens. Nozzle checks begin only after FindNozzle has collected
 * the nozzles and set isInit.
 */
using UnityEngine;

public class GasFuelCap : MonoBehaviour {

	private GasStateManager sm;
	public GameObject openSprite;
	public TSGasNozzle[] nozzleSprites;
	bool isOpen = false;
	[SerializeField]bool isInit = false;

	// Use this for initialization
	void Start () {
		sm = FindObjectOfType<GasStateManager>();

		SpriteActivator.SetActiveSprite(openSprite,false);
		isOpen = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!isInit) return;
		if(sm.state == GasStateManager.SceneState.SELECT) {
			CheckNozzle();
		}
	}

	void CheckNozzle() {
		bool isNear = false;
		foreach(TSGasNozzle nozzle in nozzleSprites) {
			if(Vector3.Distance(transform.position,nozzle.nozzleTop.position) < 4f) {
				isNear = true;
			}
		}
		// Act only on a change, so the sound plays once per opening rather than every frame.
		if(isOpen != isNear) {
			isOpen = isNear;
			// if just open, sound
			if(isNear) {
				SpriteActivator.SetActiveSprite(openSprite,true);
				AudioManager.Instance.PlaySE("GasStation/switch_h", false);
			} else {
				SpriteActivator.SetActiveSprite(openSprite,false);
			}
		}
	}

	public void FindNozzle() {
		nozzleSprites = FindObjectsOfType<TSGasNozzle>();
		isInit = true;
	}

	public void CloseCap() {
			SpriteActivator.SetActiveSprite(openSprite,false);
	}

}
