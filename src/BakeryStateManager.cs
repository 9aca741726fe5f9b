/*
 * Runs one bakery round per guide as a frame-counted state machine. BEGIN and CHANGE instantiate
 * the guide at curGuideIndex and enter SETTING. SETTING waits ten frames before MAKE, and MAKE
 * shows the bread maker and spawns a hidden bread of the guide's shape. The bread is revealed only
 * when the maker's touch end calls CheckGuideRemain with no guide dots left, which enters PLAY;
 * PLAY waits until the bread stops remaining. Every change goes through ChangeState so the frame
 * count restarts at zero.
 */
using UnityEngine;

public class BakeryStateManager : MonoBehaviour {

	[SerializeField]
	bool isDebugMode = false;
	[SerializeField]
	GameObject breadDebug = default(GameObject);

	public enum SceneState {
		BEGIN,
		SETTING,
		MAKE,
		PLAY,
		RESULT,
		CHANGE,
	};

	public SceneState state = SceneState.BEGIN;

	/// <summary>
	/// Frames spent in the current state. ChangeState zeroes it and it is incremented after the
	/// switch, so a check for 1 fires on the first Update after the change.
	/// </summary>
	int mUpdateCount = 0;

	[SerializeField]
	GameObject[] guideArray = default(GameObject[]);
	
	/// <summary>
	/// Index into guideArray of the guide being played; CHANGE advances it and wraps it back to
	/// zero.
	/// </summary>
	public int curGuideIndex;
	BakeryGuideGroup curGuide;

	[SerializeField]
	GameObject[] breadCircleArray = default(GameObject[]);
	[SerializeField]
	GameObject[] breadSquareArray = default(GameObject[]);
	[SerializeField]
	GameObject[] breadTriangleArray = default(GameObject[]);
	[SerializeField]
	GameObject[] breadEllipseArray = default(GameObject[]);
	TSBakeryItem curBread;
	GameObject curBreadPrefab;

	[SerializeField]
	GameObject steamPrefab = default(GameObject);

	[SerializeField]
	TSBakeryBreadMaker breadMaker = default(TSBakeryBreadMaker);
	public Transform breadTgtPos;

	BakeryShapeBehaviour shape;

	/// <summary>
	/// Set in ShowBread when the chosen prefab is one of suprisePrefab; MakeBread clears it each
	/// round.
	/// </summary>
	public bool isSuprise = false;
	[SerializeField]
	GameObject[] suprisePrefab = default(GameObject[]);

	// Use this for initialization
	void Start () {
		shape = FindObjectOfType<BakeryShapeBehaviour>();
		curGuideIndex = 0;
		SpriteActivator.SetActiveTS(breadMaker.gameObject, false);
		AudioManager.Instance.PlayBGM("BGM_work");
	}

	// Update is called once per frame
	void Update() {
		switch (state) {
			case SceneState.BEGIN:
				MakeGuide();
				break;
			case SceneState.SETTING:
				// Entered from MakeGuide with the count at zero, so MAKE begins ten Updates later.
				if (mUpdateCount == 10) {
					ChangeState(SceneState.MAKE);
				}
				break;
			case SceneState.MAKE:
				if(mUpdateCount == 1) {
					SpriteActivator.SetActiveTS(breadMaker.gameObject, true);
					MakeBread(curGuide.breadType);
				}
				break;
			case SceneState.PLAY:
				if (mUpdateCount == 1) {
					shape.Reaction(true);
				}
				// A null curBread (no prefab was instantiated) skips RESULT and goes straight to
				// the next guide.
				if (curBread != null) {
					if (!curBread.isRemain) {
						ChangeState(SceneState.RESULT);
					}
				}
				else {
					ChangeState(SceneState.CHANGE);
				}
				break;
			case SceneState.RESULT:
				// Holds the result for 30 frames before moving on.
				if (mUpdateCount == 30) {
					ChangeState(SceneState.CHANGE);
				}
				break;
			case SceneState.CHANGE:
				// The finished guide is destroyed before the next one is made, so only one guide
				// exists at a time.
				Destroy(curGuide.gameObject);
				// Pre-increment then wrap: with 3 guides, index 2 becomes 3 % 3 = 0.
				curGuideIndex = ++curGuideIndex % guideArray.Length;
				MakeGuide();
				break;
		}

		mUpdateCount++;
	}

	void MakeGuide() {
		GameObject guide = Instantiate<GameObject>(guideArray[curGuideIndex]);
		curGuide = guide.GetComponent<BakeryGuideGroup>();
		ChangeState(SceneState.SETTING);
	}

	void MakeBread(BreadType type) {
		// Clears the previous round's result so PLAY never sees a stale bread.
		isSuprise = false;
		curBread = null;
		switch (type) {
			case BreadType.CIRCLE:
				curBreadPrefab = breadCircleArray[Random.Range(0, breadCircleArray.Length)];
				break;
			case BreadType.SQUARE:
				curBreadPrefab = breadSquareArray[Random.Range(0, breadSquareArray.Length)];
				break;
			case BreadType.TRIANGLE:
				curBreadPrefab = breadTriangleArray[Random.Range(0, breadTriangleArray.Length)];
				break;
			case BreadType.ELLIPSE:
				curBreadPrefab = breadEllipseArray[Random.Range(0, breadEllipseArray.Length)];
				break;
		}
		// Debug mode replaces the random pick with breadDebug for every shape.
		if (isDebugMode) {
			curBreadPrefab = breadDebug;
		}

		if (curBreadPrefab != null) {
			GameObject bread = Instantiate(curBreadPrefab, breadTgtPos.position, Quaternion.identity);
			// The bread spawns hidden at breadTgtPos and stays hidden until ShowBread reveals it.
			SpriteActivator.SetActiveSprite(bread, false);
			curBread = bread.GetComponent<TSBakeryItem>();
		}
	}

	public void ShowBread(){
		Instantiate<GameObject>(steamPrefab);
		if (curBread != null) {
			curBread.transform.position = breadTgtPos.position;
			curBread.OnShown();
			SpriteActivator.SetActiveSprite(curBread.gameObject, true);
		}
		SpriteActivator.SetActiveTS(breadMaker.gameObject, false);
		// Either clip is chosen with equal odds.
		string clip = (Random.value>0.5f)?"Bakery/dou-n":"Bakery/microwave_bell";
		AudioManager.Instance.PlaySE(clip);

		foreach (GameObject surprise in suprisePrefab) {
			// Compares against the prefab that was instantiated, not the instance.
			if (surprise == curBreadPrefab) {
				isSuprise = true;
			}
		}
	}

	public void ChangeState(SceneState tgtState) {
		state = tgtState;
		mUpdateCount = 0;
	}

	public void CheckGuideRemain(){
		// Only acts in MAKE, so touch ends in other states do nothing.
		if (state == SceneState.MAKE && curGuide.remainDotsNum == 0) {
			ShowBread();
			ChangeState(SceneState.PLAY);
			FindObjectOfType<BakeryDotRemover>().ResetSoundCount();
		}
	}
}
