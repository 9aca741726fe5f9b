/*
 * Runs the window-cleaning loop as a per-frame state machine. BEGIN moves straight to SETTING,
 * which builds the next room's paint canvas and contents. PLAY waits until most of the canvas is
 * wiped, RESULT holds for a fixed number of frames, and MOVE eases the world to the next room
 * before going back to SETTING. The frame counter mUpdateCount is shared by all states:
 * ChangeState zeroes it and Update increments it after the switch, so a state sees 1 on its first
 * frame. JanitorWiper and TSJanitorShape read state, curCanvas and isInsideChara from here.
 */
using UnityEngine;

public class JanitorStateManager : MonoBehaviour {


	[SerializeField]
	private GameObject[] normalRooms = null;
	[SerializeField]
	private GameObject[] insideCharaArray = null;
	[SerializeField]
	private bool debugInsideChara = false;
	/// <summary>
	/// Chance of a character behind the next window. It rises by 0.1 after each ordinary room and
	/// is zeroed when a character appears, so after three ordinary rooms in a row it is about 0.3.
	/// </summary>
	private float insideCharaRate = 0f;
	/// <summary>
	/// Set in SETTING and read by RESULT for the hold length and by TSJanitorShape.PlayShape to
	/// pick the reaction.
	/// </summary>
	[HideInInspector]
	public bool isInsideChara = false;

	public enum SceneState
	{
		BEGIN,
		SETTING,
		PLAY,
		RESULT,
		MOVE,
	}

	public GameObject canvasPrefab = null;
	public TSJanitorWiperController wiperController;
	[SerializeField]
	private JanitorWiper wiper = null;
	public Rigidbody2D gondola = null;
	[SerializeField]
	private SequencialObjectController windSOC = null;
		
	public SceneState state;

	public EaserMove worldMoveTgt;
	private Vector3 prevPos;
	private Vector3 prevVelocity;
	/// <summary>
	/// World-space step between neighbouring rooms: x is one column across and y is one row up.
	/// </summary>
	public Vector2 moveUnit;

	/// <summary>
	/// Counts finished rooms; it picks the room object and drives the target position in MOVE.
	/// </summary>
	private int curRoomIndex = 0;
	public GameObject[] rooms;
	public GameObject curRoom;

	public PaintCanvas curCanvas = null;

	private TSJanitorShape shape;

	private int mUpdateCount = 0;

	// Use this for initialization
	void Start () {
		state = SceneState.BEGIN;
		wiperController = FindObjectOfType<TSJanitorWiperController>();
		SpriteActivator.SetActiveSprite( wiperController.gameObject, false );

		shape = FindObjectOfType<TSJanitorShape>();

		SingletonMonoBehaviour<AudioManager> .Instance.PlayBGM ("BGM_work", false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE ("Janitor/town_ambient_loop", null, AudioPlayOption.Loop);
	}
	
	// Update is called once per frame
	void Update () {
		switch (state) {
			case SceneState.BEGIN:{
				ChangeState (SceneState.SETTING);
				break;
			}
			case SceneState.SETTING:{


				// Room objects are reused cyclically, so with 3 rooms index 4 uses rooms[1].
				curRoom = rooms [curRoomIndex % rooms.Length];

				var canvasObj = GameObject.Instantiate (canvasPrefab);
				// The canvas and the inside object both sit at the origin of the room's
				// window_flame child, so they overlap the window.
				canvasObj.transform.parent = curRoom.transform.Find ("window_flame");
				canvasObj.transform.localPosition = Vector3.zero;
				this.curCanvas = canvasObj.GetComponent<PaintCanvas> ();

				// 出現物をランダムで作る
				debugInsideChara = false;
				if( UnityEngine.Random.value < insideCharaRate || debugInsideChara ){
					var insideObj = GameObject.Instantiate( insideCharaArray[Random.Range(0,insideCharaArray.Length)] );
					insideObj.transform.parent = curRoom.transform.Find ("window_flame");
					insideObj.transform.localPosition = Vector3.zero;
					curRoom.GetComponent<JanitorRoom> ().insideObject = insideObj;
					insideCharaRate = 0;
					isInsideChara = true;
				}
				else{
					var insideObj = GameObject.Instantiate( normalRooms[Random.Range(0,normalRooms.Length)] );
					insideObj.transform.parent = curRoom.transform.Find ("window_flame");
					insideObj.transform.localPosition = Vector3.zero;
					curRoom.GetComponent<JanitorRoom> ().insideObject = insideObj;
					isInsideChara = false;
					insideCharaRate += 0.1f;
				}

				SpriteActivator.SetActiveSprite( curRoom.GetComponent<JanitorRoom>().dirtDummy, false );

				// Clears any stroke state left from the last room before the wiper is shown again.
				this.wiper.ResetWipe ();
				SpriteActivator.SetActiveSprite( wiperController.gameObject, true );
				ChangeState (SceneState.PLAY);
				break;
			}
			case SceneState.PLAY:{
				var blankRate = curCanvas.blankRate;
				if( blankRate > 0.8f ){
					TSCallEvent.ExecuteAll ( TSEventType.TouchEnd, null ); // イベントを終了させておく
					// The state must become RESULT before shape.PlayShape runs, because PlayShape
					// picks its result reaction only in that state.
					ChangeState (SceneState.RESULT);
					Destroy ( curCanvas.gameObject );
					curCanvas = null;
					shape.PlayShape ();
					SingletonMonoBehaviour<AudioManager> .Instance.PlaySE ("_Common/fanfareA");
					SpriteActivator.SetActiveSprite( wiperController.gameObject, false );
					// エフェクト
					TwinkleFX.Make( Vector3.zero, new Vector2(6,5), 1.0f, 10 );
				}
				break;
			}
			case SceneState.RESULT:{
				// 判定したら
				if( mUpdateCount == 100 && !this.isInsideChara ){
					ChangeState (SceneState.MOVE);
					break;
				}
				if( mUpdateCount == 150 && this.isInsideChara ){
					ChangeState (SceneState.MOVE);
					break;
				}

				break;
			}
			case SceneState.MOVE:{
				
				// Runs once, on the first MOVE frame: it picks the next room's target and starts
				// the ease.
				if( mUpdateCount == 1 ){
					curRoomIndex ++;
					Vector3 tgt = Vector3.zero;
					// The rooms in a block of four trace a square: index 1 → (x,0), 2 → (x,y), 3 →
					// (0,y), 0 → origin.
					int mod = curRoomIndex % 4;
					switch(mod){
						case 0:{
							break;
						}
						case 1:{
							tgt += new Vector3(moveUnit.x, 0, 0);
							break;
						}
						case 2:{
							tgt += new Vector3(moveUnit.x, moveUnit.y, 0);
							break;
						}
						case 3:{
							tgt += new Vector3(0, moveUnit.y, 0);
							break;
						}
					}

					// Each block of four climbs two rows, so index 5 gives (x,2y) and index 6
					// gives (x,3y).
					int floor = Mathf.FloorToInt(curRoomIndex / 4f );
					tgt += new Vector3( 0, moveUnit.y * floor * 2, 0);
					this.worldMoveTgt.EaseMove (tgt);
					// Reset here so the first velocity sample starts from the position at the
					// start of the ease.
					this.prevPos = worldMoveTgt.transform.position;
					this.prevVelocity = Vector3.zero;
				}


				// Velocity and acceleration are per-frame differences of the world's position.
				// Pushing the gondola against the acceleration makes it swing as the world starts
				// and stops.
				var curVelocity = (worldMoveTgt.transform.position - prevPos);
				var acceleration = curVelocity - prevVelocity;
				this.gondola.AddForce ( -acceleration *100 );
				this.prevVelocity = curVelocity;
				this.prevPos = worldMoveTgt.transform.position;

				if( worldMoveTgt.isMoving == false ){
					// 無洗濯予定だったが移動が終了したタイミングでもういいよ！
					ChangeState (SceneState.SETTING );
				}
				break;
			}
		}

		// たまに風の演出
		if( Random.value > 0.98f ){
			this.windSOC.PlaySequence ("blow");
		}





		// Incremented after the switch, so a state entered this frame reads 1 on the next frame.
		mUpdateCount++;
	}

	/// <summary>
	/// Every state change goes through here so the frame counter restarts.
	/// </summary>
	private void ChangeState( SceneState tgtState ){
		this.state = tgtState;
		mUpdateCount = 0;
	}

}
