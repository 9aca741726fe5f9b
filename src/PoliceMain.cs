/*
 * Runs a chase minigame as a state machine. ChangeState zeroes the timer, runs the entry work for
 * the new state, then asks the shape and the current thief to adapt to it. Update ends timed
 * states: FIND becomes CHASE after 1.5 s, CHASE becomes FAIL after 10 s, CATCH becomes RESULT
 * after 2 s, and RESULT or FAIL becomes CHANGE after 3 s. CHANGE clears the round and re-enters
 * BEGIN, which builds a new round and moves straight on to INVESTIGATION. A door's touch triggers
 * FIND and the shape's collision with the thief triggers CATCH, while taps go through TapMove to
 * raise the voltage that drives the fast-run animations.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PoliceMain : MonoBehaviour {

    // SE関係
    [SerializeField]
    private AudioClip catchSE  = null;
    [SerializeField]
    private AudioClip foundSE  = null;
    [SerializeField]
    private AudioClip clearSE  = null;
    [SerializeField]
    private AudioClip runSE    = null;
    [SerializeField]
    private AudioClip failSE   = null;
    [SerializeField]
    private AudioClip[] foundNA   = null;
    [SerializeField]
    private AudioClip[] chaseNA   = null;
    [SerializeField]
    private AudioClip[] catchNA   = null;
    [SerializeField]
    private AudioClip[] hintNA    = null;
    [SerializeField]
    private AudioClip[] clearNA   = null;
    [SerializeField]
    private AudioClip[] failNA    = null;
    /// <summary>
    /// PlayNA passes the previous handle back into PlayManageSE and stores the handle that call
    /// returns.
    /// </summary>
    private AudioHandle handleNA  = null;


    public enum LastTapArea {
        LEFT,
        RIGHT,
    };

    public enum SceneState {
        BEGIN,
        INVESTIGATION,
        FIND,
        CHASE,
        CATCH,
        RESULT,
        CHANGE,
        FAIL,
    };
    
    [SerializeField]
    private SceneState _state;
    public SceneState state { get { return _state; }}

    /// <summary>
    /// Never assigned or read.
    /// </summary>
    LastTapArea lastTapArea;

    private const float BG_INITIAL_SPEED = 0.1f;
    /// <summary>
    /// During CHASE, CalBgSpeed eases this back toward BG_INITIAL_SPEED, and TapMove overwrites it
    /// with bgTapAccelValue on every tap.
    /// </summary>
    private float bgSpeed               = BG_INITIAL_SPEED;
    [SerializeField]
    private float bgTapAccelValue       = 0.2f;
    private float bgCurVel;
    [SerializeField]
    private float bgAccFactor           = 0.1f;
    [SerializeField]
    private float bgVelDamp             = 0.1f;

    [SerializeField]
    private PoliceButton buttonL;
    [SerializeField]
    private PoliceButton buttonR;

    [SerializeField]
    private List<PoliceTheifHouse> thiefHousePrefabList; // 各家のリスト
    [SerializeField]
    private List<PoliceTheifHouse> thiefHousePrefabListSurprise; // 各家のリスト
    [SerializeField]
    private float surpriseRate;
    public PoliceShapeTarget shapeTarget { get; private set; }
    public PoliceTheifTarget theifTarget { get; private set; }
    private PoliceShape shape;
    private PoliceTheif curTheif;
    private PoliceTheifHouse curTheifHouse;

    private const float FIND_FINISH_SECONDS   = 1.5f;
    private const float CATCH_FINISH_SECONDS  = 2f;
    private const float CHACE_LIMIT_SECONDS   = 10f;
    private const float RESULT_FINISH_SECONDS = 3f;
    /// <summary>
    /// Every ChangeState sets this back to 0, and Update compares it against the limit of the
    /// current state.
    /// </summary>
    private float elapsedSeconds = 0; // FIND 0sec ~ CATCH 2sec

    // 背景オブジェクト
    private const float BG_RANDOM_XPOS_INTERVAL_MIN = 12f;
    private const float BG_RANDOM_XPOS_INTERVAL_MAX = 20f;
    /// <summary>
    /// SetBGObj places scenery between this bound and maxBgDistance.
    /// </summary>
    [SerializeField]
    private float _minBgDistance = -15;
    public float minBgDistance { get { return _minBgDistance; }}
    [SerializeField]
    private float _maxBgDistance = 100;
    public float maxBgDistance { get { return _maxBgDistance; }}
    private List<PoliceBGObj> bgObjList;
    [SerializeField]
    private List<PoliceBGObj> bgObjPrefabs;
    [SerializeField]
    private Transform bgObjRoot;
    [SerializeField]
    private Transform shapeRoot;
    [SerializeField]
    private Transform _theifRoot;
    public Transform theifRoot { get { return _theifRoot; }}
    [SerializeField]
    private Transform theifHouseRoot;
    /// <summary>
    /// Starts at 0, rises by 1 on each CATCH and falls by 1 on each FAIL, never going below 0. Only
    /// the thief target receives it, at each BEGIN.
    /// </summary>
    private int difficulty;

    public const float MAX_THIEF_DISTANCE = 15f; // これより先は怪盗のとる行動を制限
    public const float MIN_SHAPE_XPOS = -6f; // 某のX座標の取る最小値
    public const float MAX_SHAPE_XPOS = -2.5f; // 某のX座標の取る最大値
    public const float FAST_RUN_THRESHOLD = 3f; // ファストラン判定のボルテージしきい値

    /// <summary>
    /// Each tap adds 1, Update subtracts 0.1 every frame down to a floor of 0, and a value above
    /// FAST_RUN_THRESHOLD (3) selects the fast-run animations.
    /// </summary>
    [SerializeField]
    private float voltage = 0f;

    		
	/// <summary>
	/// The shape must be found before ChangeState(BEGIN) runs, because BEGIN's Setup and the adapt
	/// call at the end of ChangeState both use it.
	/// </summary>
	private void Start () {
        shape             = FindObjectOfType<PoliceShape>();
        shapeTarget       = FindObjectOfType<PoliceShapeTarget>();
        theifTarget       = FindObjectOfType<PoliceTheifTarget>();
        ChangeState(SceneState.BEGIN);
        AudioManager.Instance.PlayBGM("BGM_work", false, 0);
	}
	
	private void Update () {
        // The timer keeps counting in states that have no limit, but every state change sets it
        // back to 0.
        elapsedSeconds += Time.deltaTime;
        switch (state) {
            case SceneState.BEGIN: {

                break;
            }
            case SceneState.INVESTIGATION: {

                break;
            }
            case SceneState.FIND: {
                if (elapsedSeconds>= FIND_FINISH_SECONDS) {
                    ChangeState(SceneState.CHASE);
                }
                break;
            }
            case SceneState.CHASE: {
                CalBgSpeed();
                foreach (PoliceBGObj bgObj in bgObjList) {
                    bgObj.Move(bgSpeed);
                }
                if (elapsedSeconds >= CHACE_LIMIT_SECONDS) {
                    ChangeState(SceneState.FAIL);
                }
                break;
            }
            case SceneState.CATCH: {
                if (elapsedSeconds >= CATCH_FINISH_SECONDS) {
                    ChangeState(SceneState.RESULT);
                }
                break;
            }
            case SceneState.RESULT: {
                if (elapsedSeconds >= RESULT_FINISH_SECONDS) {
                    ChangeState(SceneState.CHANGE);
                }
                break;
            }
            case SceneState.CHANGE: {
                break;
            }
            case SceneState.FAIL: {
                if (elapsedSeconds >=RESULT_FINISH_SECONDS) {
                    ChangeState(SceneState.CHANGE);
                }
                break;
            }
        }

        // ボルテージの減少処理
        voltage -= BG_INITIAL_SPEED;
        if (voltage < 0) {
            voltage = 0;
        }
	}

    /// <summary>
    /// シーン切替時リセット後の設定
    /// </summary>
    private void Setup() { 
        bgSpeed = BG_INITIAL_SPEED;
        shape.transform.localPosition = Vector2.zero;
        // The surprise house list is used with probability surpriseRate. For example, a rate of
        // 0.2 chooses it in about one round in five.
        bool isSurprise = Random.Range (0.0f, 1.0f) < surpriseRate;
        if (isSurprise) {
            Debug.Log ("surprise!");
            curTheifHouse     = Instantiate(thiefHousePrefabListSurprise.GetRandomOne());
        } else {
            curTheifHouse     = Instantiate(thiefHousePrefabList.GetRandomOne());
        }
        SetBGObj();
        SetHouseAsBGObj();

        // The house has already been parented under bgObjRoot, and here its world position is
        // snapped to theifHouseRoot.
        curTheifHouse.transform.position = theifHouseRoot.position;

        theifTarget.Setup(difficulty);
    }
    /// <summary>
    /// リセット
    /// </summary>
    private void ClearObjectBeforeReset() { // 家は別空間で存在する
        ClearHouse();
        // In this flow CHANGE follows RESULT or FAIL, and both of those come after a door has
        // spawned the thief.
        ClearThief();
        ClearBGObj();
        ResetTargets();
    }

    /// <summary>
    /// The house calls this itself when it scrolls off screen during CHASE. The null check turns
    /// the later call from CHANGE into a no-op.
    /// </summary>
    public void ClearHouse() {
        if (curTheifHouse != null) {
            // The house is removed from the list so the CHASE loop no longer moves a destroyed
            // object.
            bgObjList.Remove(curTheifHouse.GetComponent<PoliceBGObj>());
            Destroy(curTheifHouse.gameObject);
            curTheifHouse = null;
        }
    }

    private void ClearThief() {
        Destroy(curTheif.gameObject);
        curTheif = null;
    }
    private void ClearBGObj() {
        foreach (PoliceBGObj bgObj in bgObjList) {
            Destroy(bgObj.gameObject);
        }
        bgObjList.Clear();
    }
    private void ResetTargets() {
        shapeTarget.transform.position = shapeRoot.position;
        theifTarget.transform.position = _theifRoot.position;
    }

    /// <summary>
    /// 背景動く速さの計算
    /// </summary>
    private void CalBgSpeed() {
        bgCurVel += (BG_INITIAL_SPEED - bgSpeed) * bgAccFactor;
        bgCurVel *= bgVelDamp;

        bgSpeed += bgCurVel;
    }
    /// <summary>
    /// Each step adds a random 12 to 20 before placing an object, and the loop exits once a
    /// placement reaches maxBgDistance. With the defaults −15 and 100, this yields between 6
    /// objects (steps of 20) and 10 objects (steps of 12).
    /// </summary>
    private void SetBGObj() {
        bgObjList = new List<PoliceBGObj>();
        for (float posX = minBgDistance; posX < maxBgDistance;) {
            float delta = Random.Range(BG_RANDOM_XPOS_INTERVAL_MIN, BG_RANDOM_XPOS_INTERVAL_MAX);
            posX += delta;
            PoliceBGObj bgObj   = Instantiate(bgObjPrefabs.GetRandomOne());
            bgObj.transform.parent   = bgObjRoot;
            bgObj.transform.localPosition = new Vector2(posX, 0);
            bgObjList.Add(bgObj);
        }
    }

    // Houseをbgとして動かす
    private void SetHouseAsBGObj() {
        curTheifHouse.transform.parent  = bgObjRoot.transform;
        bgObjList.Add(curTheifHouse.GetComponent<PoliceBGObj>());
    }
	
    /// <summary>
    /// BEGIN and CHANGE call ChangeState again, so a single CHANGE call passes through BEGIN and
    /// ends in INVESTIGATION. The adapt calls at the end then run once per nested call, and each of
    /// them sees INVESTIGATION.
    /// </summary>
    public void ChangeState(SceneState tgtState) {
        elapsedSeconds = 0;
        this._state   = tgtState;
        switch (state) {
            case SceneState.BEGIN: {
                ActivateButton(false);
                // The buttons stay hidden at zero scale until AppearButton re-enables their
                // TSScaleSnap when CHASE begins.
                DisappearButton();
                Setup();
                ChangeState(SceneState.INVESTIGATION);
                break;
            }
            case SceneState.INVESTIGATION: {
                shape.Activate(true);
                AudioManager.Instance.PlaySE(hintNA);
                break;
            }
            case SceneState.FIND: {
                AudioManager.Instance.PlaySE(foundSE);
                AudioManager.Instance.PlaySE(foundNA);
                break;
            }
            case SceneState.CHASE: {
                AppearButton();
                // curTheif exists here because a door calls SetUpTheif before it switches to FIND.
                curTheif.FindToChaseMove();
                ActivateButton(true);
                AudioManager.Instance.PlaySE(chaseNA);
                break;
            }
            case SceneState.CATCH: {
                ActivateButton(false);
                AudioManager.Instance.PlaySE(catchSE);
                AudioManager.Instance.PlaySE(catchNA);
                difficulty++;
                break;
            }
            case SceneState.RESULT: {
                AudioManager.Instance.PlaySE(clearSE);
                AudioManager.Instance.PlaySE(clearNA);
                break;
            }
            case SceneState.CHANGE : {
                ClearObjectBeforeReset();
                ChangeState(SceneState.BEGIN);

                break;
            }
            case SceneState.FAIL: {      
                shape.Activate(false);
                AudioManager.Instance.PlaySE(failSE);
                // Invoke calls the method by its name string, so renaming PlayFailNA would
                // silently stop the delayed narration.
                Invoke ("PlayFailNA", 1.0f);
                ActivateButton(false);
                if (difficulty > 0) {
                    difficulty--;
                }
                break;
            }
            

        }
        shape.AdaptThisToCurState();
        // No thief exists before a door has been opened.
        if (curTheif != null) {
            curTheif.AdaptThisToCurState();
        }
        
    }
    /// <summary>
    /// The door holding the thief calls this with its own position before it changes the state to
    /// FIND. Assigning the parent afterwards keeps the thief's world position.
    /// </summary>
    public void SetUpTheif(PoliceTheif theif, Vector3 pos, Quaternion rot) {
        curTheif = Instantiate(theif, pos, rot);
        curTheif.transform.localScale = Vector2.one * PoliceTheif.INITIAL_THEIF_SCALE;
        curTheif.transform.parent = theifRoot;
    }

    /// <summary>
    /// The comparison is strict, so a voltage of exactly 3 still counts as normal running.
    /// </summary>
    public bool FastRunFlag() {
        return (voltage > FAST_RUN_THRESHOLD);
    }

    public float GetVoltage() {
        return voltage;
    }

    private void ActivateButton(bool isActive) {
        if (isActive) {
            buttonL.gameObject.SetActiveTS(true);
            buttonR.gameObject.SetActiveTS(true);

        } else {
            buttonL.gameObject.SetActiveTS(false);
            buttonR.gameObject.SetActiveTS(false);
        }
    }

    /// <summary>
    /// Both buttons restart from zero scale with TSScaleSnap enabled, while DisappearButton leaves
    /// them at zero with it disabled.
    /// </summary>
    private void AppearButton() {
        buttonL.GetComponent<TSScaleSnap>().enabled = true;
        buttonL.transform.localScale = Vector2.zero; 
        buttonR.GetComponent<TSScaleSnap>().enabled = true;
        buttonR.transform.localScale = Vector2.zero; 
    }


    private void DisappearButton() {
        buttonL.GetComponent<TSScaleSnap>().enabled = false;
        buttonL.transform.localScale = Vector2.zero; 
        buttonR.GetComponent<TSScaleSnap>().enabled = false;
        buttonR.transform.localScale = Vector2.zero; 
    }
    /// <summary>
    /// Each tap sets bgSpeed to a fixed value instead of adding to it, pushes both targets forward,
    /// and adds 1 to the voltage.
    /// </summary>
    public void TapMove() {
        bgSpeed = bgTapAccelValue;
        theifTarget.TapMove();
        shapeTarget.TapMove();

        voltage += 1f;

        AudioManager.Instance.PlaySE(runSE);
    }

    /// <summary>
    /// Touching the shape calls this to replay the narration for the current state. BEGIN and
    /// CHANGE play nothing, and FAIL has no case at all.
    /// </summary>
    public void PlayNA() {
        switch (state) {
            case SceneState.BEGIN: {
                break;
            }
            case SceneState.INVESTIGATION: {
                handleNA = AudioManager.Instance.PlayManageSE(hintNA, handleNA);                
                break;
            }
            case SceneState.FIND: {
                handleNA = AudioManager.Instance.PlayManageSE(foundNA, handleNA);
                break;
            }
            case SceneState.CHASE: {
                handleNA = AudioManager.Instance.PlayManageSE(chaseNA, handleNA);
                break;
            }
            case SceneState.CATCH: {
                handleNA = AudioManager.Instance.PlayManageSE(catchNA, handleNA);
                break;
            }
            case SceneState.RESULT: {
                handleNA = AudioManager.Instance.PlayManageSE(clearNA, handleNA);
                break;
            }
            case SceneState.CHANGE : {

                break;
            }
            
        }
    }
        
    private void PlayFailNA() {
        AudioManager.Instance.PlaySE(failNA);
    }
}
