/*
 * Drives the fire-fighting scene as a frame-counted state machine. BEGIN spawns the first building
 * and drives half a distance, SETTING unloads the crew, PLAY lets the player douse flames, RESULT
 * celebrates, and MOVE drives to the next building before returning to SETTING. mUpdateCount
 * counts frames since the last ChangeState, so each state times its steps by frame number.
 * Buildings slide with the world through ParallaxMove bound to worldMoveTgt, and the tire easers
 * turn in step with the distance travelled.
 */
using UnityEngine;

public class FireFighterStateManager : MonoBehaviour {
	public EaserMove worldMoveTgt;
	public EaserRotate tireEaseRot_F;
	public EaserRotate tireEaseRot_R;

	[SerializeField]
	private FireShapeFighting shapeFighting;
	[SerializeField]
	private FireShapeDriving shapeDriving;

	public EaserMove engineMoveTgt;

	private FireRainEmitter[] clouds;
	private string cloudDefLayer;
	private int cloudDefOrder;

	private Vector3 engineDefPos;

	[SerializeField]
	private GameObject waterHandler;
	[SerializeField]
	private WaterArchRenderer waterArchRenderer;

	public SceneState state;
	public enum SceneState{
		BEGIN,
		SETTING,
		PLAY,
		RESULT,
		MOVE
	};

	public GameObject[] buildPrefabArray;
	public GameObject[] surpriseBuildPrefabArray;
	/// <summary>
	/// Chance of a surprise building on a move: it grows by 0.1 per normal building and resets to 0
	/// when a surprise appears.
	/// </summary>
	private float surpriseRate;

	[HideInInspector]
	public FireBuildBehaviour curBuildObject;
	private FireBuildBehaviour nextBuildObject;
	public Transform buildPosTgt;
	[SerializeField]
	private bool monsterDebug = true;

	/// <summary>
	/// Starts at -1 so the first normal building is index 0.
	/// </summary>
	public int curBuildIndex=-1;
	
	public float moveDistance = 20;
	[SerializeField]
	private float moveDuration = 5;
	[SerializeField]
	private float moveDurationInit = 2;

	private MicrophoneInput micInput;

	[SerializeField]
	private FireFlameBehaviour[] flameArray;

	public float nowWaterPower=0.02f;

	private GameObject confettiEmitter;

	private SequencialObjectController sirenSOC;

	void Start () {
		micInput = FindObjectOfType<MicrophoneInput>();

		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false, 0);
		clouds = FindObjectsOfType<FireRainEmitter>();
		if(clouds.Length>0){
			cloudDefLayer = clouds[0].GetComponent<Renderer>().sortingLayerName;
			cloudDefOrder = clouds[0].GetComponent<Renderer>().sortingOrder;
		}

		mUpdateCount = 0;

		engineDefPos = engineMoveTgt.transform.localPosition;

		sirenSOC = FindObjectOfType<FireFighterSiren>().GetComponent<SequencialObjectController>();
	}
	private int mUpdateCount;

	void Update () {
		// A move of distance d turns each tire by -360*d/circumference degrees; a tire 1 unit wide
		// has a circumference of about 3.14, so the 10-unit opening move turns it about -1146
		// degrees.
		float tireCircumference = tireEaseRot_F.GetComponent<Renderer>().bounds.size.x*Mathf.PI;

		SequencialObjectController sirenSOC = FindObjectOfType<FireFighterSiren>().GetComponent<SequencialObjectController>();

		switch(state){
			case SceneState.BEGIN:{
				waterHandler.SetActive(false);

				SceneSetting();
				// BEGIN lasts one frame; the first building sits half a distance ahead, which
				// matches this half-distance opening drive.
				worldMoveTgt.duration = moveDurationInit;
				worldMoveTgt.tgtPos = worldMoveTgt.transform.position - new Vector3(moveDistance/2,0,0);
				worldMoveTgt.EaseMove();
				tireEaseRot_F.duration = moveDurationInit;
				tireEaseRot_R.duration = moveDurationInit;
				tireEaseRot_F.EaseRotate(new Vector3(0,0,tireEaseRot_F.transform.eulerAngles.z + -360*moveDistance/2/tireCircumference));
				tireEaseRot_R.EaseRotate(new Vector3(0,0,tireEaseRot_R.transform.eulerAngles.z + -360*moveDistance/2/tireCircumference));

				ChangeState(SceneState.SETTING);
				break;}

			case SceneState.SETTING:{
				waterHandler.SetActive(false);

				// Frames count only after the world stops: the driver gets off at frame 1, the
				// fighter at frame 15, and play starts once the fighter has stopped after frame
				// 30.
				if(!worldMoveTgt.isMoving){
					if(mUpdateCount==1)
						shapeDriving.ShapeGetOffEngine();
					if(mUpdateCount==15)
						shapeFighting.ShapeGetOffEngine();

					if(!shapeFighting.IsMoving() && mUpdateCount>30){
						// Flames are gathered afresh for each building, so blowing reaches only
						// the current scene's flames.
						flameArray = FindObjectsOfType<FireFlameBehaviour>();
						waterHandler.SetActive(true);
						sirenSOC.PlaySequence("normal");
						ChangeState(SceneState.PLAY);
					}
				}else{
					mUpdateCount = 0;
				}

				break;}

			case SceneState.PLAY:{
				// Microphone loudness over 10 counts as blowing on every remaining flame.
				if(micInput.loudness > 10){
					foreach(FireFlameBehaviour flame in flameArray){
						if(flame!=null)
							flame.OnBlow();
					}
				}

				// The Space key forces the result even with flames left.
				if(curBuildObject.isDone || Input.GetKeyDown(KeyCode.Space)){
					ChangeState(SceneState.RESULT);
				}
				break;}

			case SceneState.RESULT:{
				// A building whose name contains cake gets a confetti emitter 5 units above it on
				// the first result frame.
				if(mUpdateCount==1 && curBuildObject.name.IndexOf("cake")>=0){
					Vector3 emitterPos = curBuildObject.transform.position;
					emitterPos.y += 5;

					confettiEmitter = Instantiate(curBuildObject.GetComponent<FireCakeBehaviour>().GetConfettiEmitter(),emitterPos,curBuildObject.transform.rotation);
				}

				waterArchRenderer.SetActiveWater(false);

				// At frame 30 the fighter cheers, touches are ended and a jingle or fanfare plays;
				// at frame 150 its physics are stilled and it reboards, and MOVE follows once it
				// stops.
				if(mUpdateCount==30){
					shapeFighting.MakeHappy();

					TSCallEvent.ExecuteAll(TSEventType.TouchEnd, null);

					if(curBuildObject.name.IndexOf("cake")>=0){
						SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("FireFighter/cake_jingle", false);
					}else{
						SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("_Common/fanfareA", false);
					}

					waterArchRenderer.SetActiveWater(false);
					waterHandler.SetActive(false);
				}

				if(mUpdateCount==150){
					Destroy(confettiEmitter);
					shapeFighting.SetIsFall(false);
					shapeFighting.gameObject.GetComponent<Rigidbody2D>().gravityScale = 0;
					shapeFighting.gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
					shapeFighting.ShapeRideEngine();
				}

				if(!shapeFighting.IsMoving() && mUpdateCount>150){
					ChangeState(SceneState.MOVE);
				}
				break;}

			case SceneState.MOVE:{
				if(mUpdateCount==1){
					shapeDriving.ShapeRideEngine();

					// The next building is made a full distance ahead, so it arrives as the world
					// moves moveDistance left.
					nextBuildObject = MakeBuilding(false);
					worldMoveTgt.duration = moveDuration;
					worldMoveTgt.tgtPos = worldMoveTgt.transform.position - new Vector3(moveDistance,0,0);
					worldMoveTgt.EaseMove();
					tireEaseRot_F.duration = moveDuration;
					tireEaseRot_R.duration = moveDuration;
					tireEaseRot_F.EaseRotate(new Vector3(0,0,tireEaseRot_F.transform.eulerAngles.z + -360*moveDistance/tireCircumference));
					tireEaseRot_R.EaseRotate(new Vector3(0,0,tireEaseRot_R.transform.eulerAngles.z + -360*moveDistance/tireCircumference));

					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("FireFighter/siren", false);
					sirenSOC.PlaySequence("siren");
					// The engine eases to world x 0 over half the move, then back toward its
					// recorded starting local x over the other half.
					engineMoveTgt.duration = moveDuration/2;
					engineMoveTgt.tgtPos = engineMoveTgt.transform.position;
					engineMoveTgt.tgtPos.x = 0;
					engineMoveTgt.EaseMove();
				}

				if(!engineMoveTgt.isMoving && mUpdateCount>1){
					engineMoveTgt.duration = moveDuration/2;
					engineMoveTgt.tgtPos = engineMoveTgt.transform.position;
					engineMoveTgt.tgtPos.x = engineDefPos.x;
					engineMoveTgt.EaseMove();
				}

				// When the world stops, the old building is destroyed and the new one becomes
				// current.
				if(!worldMoveTgt.isMoving && mUpdateCount>1){
					Destroy(curBuildObject.gameObject);
					curBuildObject = nextBuildObject;
					ChangeState(SceneState.SETTING);
				}
				break;}
		}

		mUpdateCount++;
	}

	private FireBuildBehaviour MakeBuilding(bool isInit){
		float posDist = isInit?moveDistance/2:moveDistance;

		monsterDebug = false;
		GameObject buildObj;
		// Since monsterDebug was just cleared, a surprise building is rolled only on moves, never
		// for the opening building.
		if( (!isInit && Random.value < surpriseRate) || monsterDebug){
			buildObj = GameObject.Instantiate(surpriseBuildPrefabArray[Random.Range(0,surpriseBuildPrefabArray.Length)]);
			surpriseRate = 0;
		}else{
			// Normal buildings cycle through buildPrefabArray in order, wrapping to 0.
			if(++curBuildIndex >= buildPrefabArray.Length){
				curBuildIndex = 0;
			}

			buildObj = GameObject.Instantiate(buildPrefabArray[curBuildIndex]);
			surpriseRate +=0.1f;
		}

		buildObj.transform.position=buildPosTgt.position+Vector3.right*posDist;
		buildObj.GetComponent<ParallaxMove>().moveTgt = worldMoveTgt.transform;

		return buildObj.GetComponent<FireBuildBehaviour>();
	}

	private void SceneSetting(){
		curBuildObject = MakeBuilding(true);
	}

	private void ChangeState(SceneState tgtState){
		state = tgtState;
		mUpdateCount = 0;
	}
}
