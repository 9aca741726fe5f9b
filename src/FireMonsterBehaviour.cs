/*
 * A monster building: it walks in from the right with its children set inactive through
 * SpriteActivator, stands for 100 frames, then breathes fire and shows its children. It loses when
 * Beated is called during FIRE. Losing sets isDone, which lets the state manager's PLAY end, and
 * starts a fall animation with two camera shakes.
 */
using UnityEngine;

public class FireMonsterBehaviour : FireBuildBehaviour {
	public ClassState state;
	public enum ClassState{
		BEGIN,
		STOP,
		FIRE,
		LOSE
	};
	private FireFighterStateManager sm;
	private SequencialObjectController soc;
	public FireMonsterFlameBehaviour flame;
	private bool isWalking;
	private float walked;
	private float walkDistance=7;
	private float speed=0.1f;
	private PosWiggler cameraPW;
	private int mUpdateCount;

	void Start(){
		foreach (Transform t in gameObject.transform) 
			SpriteActivator.SetActiveTS(t.gameObject,false);

		sm = FindObjectOfType<FireFighterStateManager>();
		soc = GetComponent<SequencialObjectController>();

		flame = GetComponentInChildren<FireMonsterFlameBehaviour>();
		flame.GetComponent<Collider2D>().enabled=false;

		state = ClassState.BEGIN;

		cameraPW = GameObject.FindObjectOfType<Camera>().GetComponent<PosWiggler>();

		// The start is offset by half a walk for the opening building, matching the half-distance
		// opening drive, and by a full walk otherwise.
		if (sm.state == FireFighterStateManager.SceneState.BEGIN)
			transform.position += Vector3.right*(walkDistance*0.5f);
		else
			transform.position +=Vector3.right*walkDistance;

		isWalking = true;

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("FireFighter/kaiju_voice_b", false);

		mUpdateCount = 0;
	}

	void Update(){
		switch (state) {
			case ClassState.BEGIN:{
				if(isWalking){
					// The monster steps only when the animation changes frame, and the step size
					// depends on the frame name; e.g. frame 05 moves it 0.4 left.
					if(soc.objChanged){
						switch(soc.objName){
							case "04":
								speed = 0.2f;
								break;
							case "05":
								speed = 0.4f;
								break;
							case "06":
								speed = 0.6f;
								break;
							case "07":
								speed = 0.2f;
								break;
							case "01_land":
								speed = 0;
								CamWiggle();
								break;
							default:
								speed = 0;
								break;
						}
						transform.position += Vector3.left*speed;
						walked += speed;

						// The walk stops once at least 7 units are covered and the current frame
						// does not move, such as a landing frame.
						if(walked>=walkDistance && speed == 0){
							isWalking = false;
							soc.PlaySequence("normal");

							ChangeState(ClassState.STOP);
						}
					}
				}
				break;}

			case ClassState.STOP:{
				// 100 frames after stopping, the monster starts fire and enables the flame's
				// collider.
				if(mUpdateCount==100){
					ChangeState(ClassState.FIRE);

					flame.FlameBlow();
					soc.PlaySequence("fire");
					flame.GetComponent<Collider2D>().enabled=true;
					foreach (Transform t in gameObject.transform) 
						SpriteActivator.SetActiveTS(t.gameObject,true);
				}
				break;}

			case ClassState.FIRE:{
				break;}

			case ClassState.LOSE:{
				// On the first LOSE frame, the current sprite runs its rotate and move easers, and
				// the camera shakes at 1.25 s and 1.40 s.
				if(soc.curObj!=null && mUpdateCount==1){
					foreach (Transform t in gameObject.transform) 
						SpriteActivator.SetActiveTS(t.gameObject,false);

					soc.curObj.GetComponent<EaserRotate>().EaseRotate();
					soc.curObj.GetComponent<EaserMoveLocal>().EaseMove();

					Invoke("CamWiggle",1.25f);
					Invoke("CamWiggle",1.40f);
				}

				break;}
		}

		mUpdateCount++;
	}

	private void ChangeState(ClassState tgtState) {
		state = tgtState;
		mUpdateCount = 0;
	}

	public void Beated(){
		if(state==ClassState.FIRE){
			ChangeState(ClassState.LOSE);
			soc.PlaySequence("cry");
			isDone = true;
		}
	}

	private void CamWiggle(){
		// Shakes the camera vertically with an amplitude that decays by 0.95, and plays a
		// footstep.
		cameraPW.amp = Vector2.up*0.2f;
		cameraPW.ampDecrease = 0.95f;
		cameraPW.StartWiggle();

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("FireFighter/kaiju_foot_a", false);
	}
}
