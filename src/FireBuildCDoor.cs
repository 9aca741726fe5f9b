/*
 * A door opened by repeated taps during PLAY: each tap adds 40 to a voltage that drains by one per
 * frame. When a tap pushes the voltage past 50, the door moves to the next of three stages shown
 * by ActiveObjectSelector. Once open, it spawns a random rescuee into the current building every
 * 0.3 s until the voltage drains, then closes and starts over.
 */
using UnityEngine;

public class FireBuildCDoor : TSBehaviour {
	private FireFighterStateManager sm;

	public int voltage;
	private int openProgress;
	public bool opened;
	private ActiveObjectSelector aos;
	[SerializeField]
	private GameObject[] rescueePrefabs;

	private float intervalTime;
	private float interval = 0.3f;

	void Start() {
		sm = GameObject.FindObjectOfType<FireFighterStateManager>();
		aos = GetComponent<ActiveObjectSelector>();
	}

	void Update() {
		if(opened){
			intervalTime+=Time.deltaTime;
			if(intervalTime>interval){
				MakeRescuee();
				intervalTime-=interval;
			}

			if(voltage<=0){
				opened = false;
				openProgress = 0;
				aos.SelectObjectByIndex(0);
			}
		}

		if(voltage>0)
			voltage--;
	}

	protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData){
		if(!opened&&sm.state== FireFighterStateManager.SceneState.PLAY){
			voltage+=40;

			// Taps must come quickly: a lone tap gives only 40, but a second tap about ten frames
			// later takes the drained 30 plus 40 to 70 and advances a stage.
			if(voltage>50){
				if(openProgress<3)
					openProgress++;

				switch(openProgress){
					case 1:
						aos.SelectObjectByIndex(1);
						voltage = 0;
						break;
					case 2:
						aos.SelectObjectByIndex(2);
						voltage = 0;
						break;
					case 3:
						aos.SelectObjectByIndex(3);
						opened=true;
						voltage = 150;
						break;

					default:
						break;
				}
			}
		}
	}

	private void MakeRescuee(){
		GameObject rescuee = Instantiate(rescueePrefabs[Random.Range(0,rescueePrefabs.Length)]);
		rescuee.transform.position = transform.position;
		rescuee.transform.parent = sm.curBuildObject.transform;
	}
}
