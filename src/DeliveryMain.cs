/*
 * Runs the delivery mini-game as a timed state machine driven by Update. BEGIN builds a random
 * course, READY and RUN scroll the obstacles, goal and background toward the courier, RESULT
 * waits, and CHANGE destroys the course and starts a new one. Success and Fail are called from
 * outside; they switch to RESULT and adjust level and course length for the next build.
 * elapsedSeconds is shared by all states and reset on every ChangeState, so each delay counts from
 * entry into its state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DeliveryMain : MonoBehaviour {

	/// <summary>
	/// Random gap range between obstacles; MAX is also the step by which the course grows or
	/// shrinks and the minimum gap before the goal.
	/// </summary>
	const float OBSTACLE_RANDOM_XPOS_INTERVAL_MIN = 12f;
	const float OBSTACLE_RANDOM_XPOS_INTERVAL_MAX = 20f;
	/// <summary>
	/// curSpeed starts at 0 and gains 0.003 per RunUpdate call while below this, so it stops
	/// growing after 34 frames at about 0.102.
	/// </summary>
	const float MAX_SPEED = 0.1f;

	public enum SceneState {
		BEGIN,
		READY,
		RUN,
		RESULT,
		CHANGE,
	}

	public SceneState state;

	[SerializeField]
	DeliveryShape shape;

	DeliveryGoal curGoal;

	[SerializeField]
	List<GameObject> goalPrefabs;
	[SerializeField]
	List<GameObject> obstaclePrefabs;

	List<DeliveryObstacle> obstacleList;   
	[SerializeField]
	Transform obsRoot;

	[SerializeField]
	List<GameObject> bgObjPrefabs;

	[SerializeField]
	List<DeliveryBGObj> bgObjList;
	[SerializeField]
	Transform bgObjRoot;

	/// <summary>
	/// Course length that Setting fills with obstacles: 40 at start, +20 per success, -20 per
	/// failure while above 40.
	/// </summary>
	[SerializeField]
	float curDistance;
	[SerializeField]
	float curSpeed;

	[SerializeField]
	DeliveryObjectRoot objectRoot;

	public bool isSuccess { get; private set; }

	float elapsedSeconds;

	/// <summary>
	/// Exclusive upper bound of the obstacle prefab index, so the first round uses only prefab 0.
	/// </summary>
	int level = 1;

	public const float SECONDS_FOR_CHANGESTATE_BEGIN2READY = 3f;

	IList<IDeliveryFailAnimation> failAnimationList;

	[SerializeField]
	AudioClip successSE;
	[SerializeField]
	AudioClip failSE;
	[SerializeField]
	AudioClip startSE;

	[SerializeField]
	AudioClip[] hintNA;
	[SerializeField]
	AudioClip[] startNA;
	[SerializeField]
	AudioClip[] successNA;
	[SerializeField]
	AudioClip[] failNA;

	// Use this for initialization
	void Start() {   
		Init();	
		ChangeState(SceneState.BEGIN);
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false, 0);

	}

	// Update is called once per frame
	void Update() {
		// Jump input is taken in every state, not only RUN.
		if (Input.GetKeyDown(KeyCode.Space)) {
			Jump();
		}

		switch (state) {
			case SceneState.BEGIN:
				if (elapsedSeconds > 1f) {
					shape.Ready();
					ChangeState(SceneState.READY);
				}
				break;

			case SceneState.READY:
				if (elapsedSeconds > 1f) {
					shape.Run();
					objectRoot.ZoomOut();

					ChangeState(SceneState.RUN);
				}
				break;

			case SceneState.RUN:
				RunUpdate();
				break;

			case SceneState.RESULT:
				float maxSeconds;
				if (isSuccess) {
					maxSeconds = 3f;
				} else {
					maxSeconds = 2f;
				}

				float runningSecond = 1f;

				// After a success, scrolling continues for the first second so the courier reaches
				// the goal, then the Goal animation starts once, guarded by the animator check.
				if (elapsedSeconds < runningSecond && isSuccess) {
					RunUpdate();
				}
				if (elapsedSeconds > runningSecond && isSuccess && !shape.CheckAnimatorState("Goal")) {
					shape.Goal();
				}

				if (elapsedSeconds > maxSeconds) {
					ChangeState(SceneState.CHANGE);
				}

				break;

			case SceneState.CHANGE:
				break;

			default:
				break;
		}


		// Added after the switch, so a state entered this frame starts with one frame's delta
		// already counted.
		elapsedSeconds += Time.deltaTime;
	}

	void Init() {
		curDistance = 40f;
	}

	void RunUpdate() {

		if (curSpeed < MAX_SPEED) curSpeed += 0.003f;

		foreach (var elem in obstacleList) {
			elem.Move(curSpeed);
		}

		curGoal.Move(curSpeed);

		foreach (var elem in bgObjList) {
			elem.Move(curSpeed);
		}

	}

	/// <summary>
	/// Rebuilds a whole course and resets the speed; it must run before RunUpdate or Reset, which
	/// iterate the lists it creates.
	/// </summary>
	void Setting() {
		curSpeed = 0f;

		obstacleList = new List<DeliveryObstacle>();

		float curXPos = 5f;


		// The check precedes the gap, so the last obstacle can lie up to 20 past curDistance; with
		// 40, the first lands at 17 to 25.
		while (curXPos < curDistance) {
			// 初期化時に種類増えていたらオブジェクトのインデックスをわたさないように
			int obstacleIndex = UnityEngine.Random.Range(0, level);
			while (obstacleIndex >= obstaclePrefabs.Count) obstacleIndex = UnityEngine.Random.Range(0, level);

			GameObject newObject = Instantiate(obstaclePrefabs[obstacleIndex]);

			float interval = UnityEngine.Random.Range(OBSTACLE_RANDOM_XPOS_INTERVAL_MIN, OBSTACLE_RANDOM_XPOS_INTERVAL_MAX);
			curXPos += interval;

			float pox = curXPos;
			float poy = newObject.transform.localPosition.y;

			newObject.transform.parent = obsRoot;
			newObject.transform.localPosition = new Vector2(pox, poy);
			newObject.transform.localScale = new Vector2(1, 1);

			obstacleList.Add(newObject.GetComponent<DeliveryObstacle>());
		}

		// The goal sits 20 to 30 units past the last obstacle.
		float goalInterval = UnityEngine.Random.Range(OBSTACLE_RANDOM_XPOS_INTERVAL_MAX, 30f);
		curXPos += goalInterval;


		GameObject goal = Instantiate(goalPrefabs.GetRandomOne());
		goal.transform.parent = obsRoot;
		goal.transform.localPosition = new Vector2(curXPos, goal.transform.localPosition.y);

		curGoal = goal.GetComponent<DeliveryGoal>();


		bgObjList = new List<DeliveryBGObj>();
		// Background starts behind the courier and covers the course plus 20.
		curXPos = -10f;

		const float BGOBJ_RANDOM_INTERVAL_MIN = 3f;
		const float BGOBJ_RANDOM_INTERVAL_MAX = 10f;

		while (curXPos < curDistance + OBSTACLE_RANDOM_XPOS_INTERVAL_MAX) {

			float interval = UnityEngine.Random.Range(BGOBJ_RANDOM_INTERVAL_MIN, BGOBJ_RANDOM_INTERVAL_MAX);
			curXPos += interval;

			float pox = curXPos;
			float poy = 0f;


			GameObject newObject = Instantiate(bgObjPrefabs.GetRandomOne());

			newObject.transform.parent = bgObjRoot;
			newObject.transform.localPosition = new Vector2(pox, poy);

			bgObjList.Add(newObject.GetComponent<DeliveryBGObj>());
		}

		failAnimationList = InterfaceHelper.FindObjects<IDeliveryFailAnimation>(false);
	}

	void Reset() {
		shape.Reset();
		objectRoot.Reset();
		DeliveryBaggage[] baggages = FindObjectsOfType<DeliveryBaggage>();
		foreach (var baggage in baggages) {
			baggage.Reset();
		}


		foreach (var obstacle in obstacleList) {
			Destroy(obstacle.gameObject);
		}

		Destroy(curGoal.gameObject);

		foreach (var elem in bgObjList) {
			Destroy(elem.gameObject);
		}
	}

	/// <summary>
	/// Removed obstacles are no longer moved by RunUpdate or destroyed by Reset.
	/// </summary>
	public void DeleteFromObstacleList(DeliveryObstacle obs) {
		obstacleList.Remove(obs);
	}

	void ChangeState(SceneState tgtState) {
		Debug.Log("ChangeState:" + tgtState);

		state = tgtState;
		elapsedSeconds = 0f;

		switch (state) {
			case SceneState.BEGIN:
				Setting();
				shape.Run();
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(hintNA);
				break;

			case SceneState.READY:
				shape.Ready();
				break;

			case SceneState.RUN:
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(startNA);
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(startSE);
				break;

			case SceneState.RESULT:

				break;

			case SceneState.CHANGE:
				// CHANGE resets and re-enters BEGIN in the same call, so Update never sees CHANGE.
				Reset();
				ChangeState(SceneState.BEGIN);
				break;
		}
	}

	public void Fail() {
		isSuccess = false;

		// Level drops on every call, but distance and fail animations change only on the first
		// call of a round; sounds play on every call.
		if (level > 1) level--;


		if (state != SceneState.RESULT) {
			ChangeState(SceneState.RESULT);
			CallFailAnimation();

			// Floor of 40: 60 becomes 40, 40 stays.
			if (curDistance > 40f) {
				curDistance -= OBSTACLE_RANDOM_XPOS_INTERVAL_MAX;
			}
		}


		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(failSE);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(failNA);

	}

	public void Success() {
		isSuccess = true;
		level++;

		// Unlike Fail, no RESULT guard, so each call restarts the RESULT timer and raises level
		// again.
		ChangeState(SceneState.RESULT);

		objectRoot.ZoomIn();
		curDistance += OBSTACLE_RANDOM_XPOS_INTERVAL_MAX;

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(successSE);
	}

	void Jump() {
		shape.Jump();
	}

	void CallFailAnimation() {
		foreach (var failAnimation in failAnimationList) {
			if (failAnimation.isTargetFailAnimation) {
				failAnimation.FailAnimation();
			}
		}
	}

	public void PlaySuccessNA() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(successNA);
	}
}
