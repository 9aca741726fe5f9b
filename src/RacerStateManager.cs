/*
 * Runs one race after another as a frame-counted state machine: AWAKE, SETTING, READY, RUN, GOAL,
 * NEXT, then back to SETTING. ChangeState zeroes mUpdateCount and Update increments it at its end,
 * so a check for 1 fires on the first frame after a switch, and all timings are in frames, not
 * seconds. During RUN it scrolls raceMoveTgt left by raceSpeed and feeds three item generators,
 * while TSRacerPlayer reads and changes raceSpeed and curSpeedMax.
 */
using UnityEngine;
using System.Collections.Generic;

public class RacerStateManager : MonoBehaviour {
	
	public enum SceneState
	{
		AWAKE,
		SETTING,
		READY,
		RUN,
		GOAL,
		NEXT,
	}

	public SceneState state;

	TSRacerPlayer player;

	[SerializeField]
	TSDragableOther dragArea;

	public Transform raceMoveTgt;

	public float raceSpeed;
	public float raceSpeedAccRate;
	public float raceSpeedMax;
	public float curSpeedMax;
	private float goalPosX;

	public float raceLength;

	public float intervalLength;

	private int mUpdateCount;

	public RacerLampBehaviour lamp;

	[SerializeField]
	RacerItemGenerator itemGen;
	[SerializeField]
	RacerItemGenerator rivalGen;
	[SerializeField]
	RacerItemGenerator jumpGen;

	RacerStartElement[] startElements;

	RacerGoalElement[] goalElements;

	GameObject rival0;
	GameObject rival1;

	[SerializeField]
	GameObject[] rivalMachines;

	[SerializeField]
	Transform rivalTgtTop;

	[SerializeField]
	Transform rivalTgtBottom;

	// Use this for initialization
	void Start () 
	{
		state = SceneState.AWAKE;
		mUpdateCount = 0;

		player = FindObjectOfType<TSRacerPlayer>();

		dragArea.enabled = false;

		startElements = FindObjectsOfType<RacerStartElement>();
		goalElements = FindObjectsOfType<RacerGoalElement>();

		curSpeedMax = raceSpeedMax;

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false);

        AudioHandle engineHandle = null;
        engineHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("Racer/racingcar_engine_loop",engineHandle,AudioPlayOption.Loop);
        SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeSE(engineHandle,0.3f);
    }

	// Update is called once per frame
	void Update () 
	{
		switch (state)
		{
			case SceneState.AWAKE:
			{
				if (mUpdateCount == 1)
				{
					ChangeState(SceneState.SETTING);
				}

				break;
			}
			case SceneState.SETTING:
			{
				if (mUpdateCount == 1)
				{
					player.ParallaxActivate(false);
					player.TSActivate(true);
					// The goal lies raceLength left of where raceMoveTgt is now; it is recomputed
					// in each SETTING because NEXT has moved raceMoveTgt.
					goalPosX = raceMoveTgt.position.x - raceLength;

					foreach (RacerGoalElement goal in goalElements)
					{
						goal.Setting();
					}
				}
				if (mUpdateCount == 60)
				{
					ChangeState(SceneState.READY);
					lamp.LampReady();
				}
				break;
			}
			case SceneState.READY:
			{
				// Three beeps 60 frames apart, then the start on frame 180.
				if (mUpdateCount == 1 || mUpdateCount == 61 || mUpdateCount == 121)
				{
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/start_pu", false);
				}
				if (mUpdateCount == 180)
				{
					ChangeState(SceneState.RUN);
					lamp.LampStart();
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/start_po-n", false);
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/racingcar_speed_up", false);

                }
				break;
			}
			case SceneState.RUN:
			{
				if (mUpdateCount == 1)
				{
					dragArea.enabled = true;           
				}
				// raceSpeed steps toward curSpeedMax by curSpeedMax times raceSpeedAccRate per
				// frame: with curSpeedMax 1 and rate 0.01 it takes 100 frames from zero. A crash
				// that lowers curSpeedMax makes it step down the same way.
				if (raceSpeed < curSpeedMax)
				{
					raceSpeed += curSpeedMax * raceSpeedAccRate;
				}
				else if (raceSpeed > curSpeedMax)
				{
					raceSpeed -= curSpeedMax * raceSpeedAccRate;
				}
				raceMoveTgt.position += Vector3.left * raceSpeed;

				// The generators stop in the last 20 units before the goal, so nothing new spawns
				// near the line.
				if (raceMoveTgt.position.x > goalPosX + 20)
				{
					itemGen.GenerateItem();
					rivalGen.GenerateItem();
					jumpGen.GenerateItem();
				}

				if (raceMoveTgt.position.x < goalPosX)
				{
					ChangeState(SceneState.GOAL);
					player.isGoal = true;
					TSCallEvent.ExecuteAll(TSEventType.TouchEnd,null);
					player.TSActivate(false);
					dragArea.enabled = false;
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/racingcar_tsuka", false);
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/cheer", false);
                }
				break;
			}
			case SceneState.GOAL:
			{
				if (mUpdateCount == 120)
				{
					ChangeState(SceneState.NEXT);
					raceSpeed = 0f;
				}
				break;
			}
			case SceneState.NEXT:
			{
				if (mUpdateCount == 1)
				{
					// raceMoveTgt eases a further intervalLength to the left, while start
					// elements, the player and the new rivals are offset to the right by that same
					// distance.
					Vector3 shift = Vector3.left * intervalLength;
					Vector3 tgtPos = raceMoveTgt.position + shift;
					raceMoveTgt.GetComponent<EaserMove>().EaseMove(tgtPos);

					foreach (RacerStartElement start in startElements)
					{
						start.Setting();
					}

					player.Setting();
					player.isGoal = false;
					player.ParallaxActivate(true);

					// Shuffling 0 to 2 and taking the first two gives two different rival prefabs,
					// so rivalMachines needs at least three entries.
					List<int> rndList = new List<int>();
					rndList.Add(0);
					rndList.Add(1);
					rndList.Add(2);

					ListExtension.ShuffleList(rndList);

					rival0 = Instantiate(rivalMachines[rndList[0]],rivalTgtTop.position - shift,Quaternion.identity);
					rival1 = Instantiate(rivalMachines[rndList[1]],rivalTgtBottom.position - shift,Quaternion.identity);

					rival0.GetComponent<ParallaxMove>().enabled = true;
					rival1.GetComponent<ParallaxMove>().enabled = true;

					rival0.GetComponent<ParallaxMove>().moveTgt= raceMoveTgt;
					rival1.GetComponent<ParallaxMove>().moveTgt= raceMoveTgt;
					lamp.LampOff();
				}
				// Once the ease finishes, the rivals stop following raceMoveTgt and setup for the
				// next race begins.
				if (mUpdateCount > 1)
				{
					if (!raceMoveTgt.GetComponent<EaserMove>().isMoving)
					{
						rival0.GetComponent<ParallaxMove>().enabled = false;
						rival1.GetComponent<ParallaxMove>().enabled = false;

						ChangeState(SceneState.SETTING);
					}
				}
				break;
			}
			default:
			{
				break;
			}
		}

		mUpdateCount ++;
	}

	void ChangeState(SceneState tgtState)
	{
		state = tgtState;
		mUpdateCount = 0;
	}

	/// <summary>
	/// Empty; nothing calls it.
	/// </summary>
	void MakeRivalMachine()
	{

	}
}
