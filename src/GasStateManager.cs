/*
 * Runs a gas-station minigame as a state machine that counts frames: a customer vehicle drives in
 * and shows an order, three nozzles appear, the player drags one to the fuel cap, a meter sweeps,
 * the result is shown, and the vehicle leaves before the next one is made. mUpdateCount counts
 * frames within the current state. ChangeState zeroes it, and the increment at the end of Update
 * makes the first frame in a new state see 1, so each "== 1" block is that state's entry step.
 * Nozzles call BeginRefilling to leave SELECT. The vehicle, nozzle and attendant classes read
 * state, isCorrect, isSuprise, tgtRelax and the bomb assets from here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class GasStateManager : MonoBehaviour
{

    //State
    public enum SceneState
    {
        BEGIN,
        SETTING, //車の入場,準備
        SELECT,  //給油ノズル選択
        REFILL,  //給油中
        RESULT,  //分かったかな「能力」
        CHANGE   //車チェンジ
    }
    /// <summary>
    /// The vehicles, nozzles and attendant read this to decide what a touch or an animation end
    /// does; it is changed through ChangeState so that the frame counter resets with it.
    /// </summary>
    public SceneState state;

    //Customer
    public GasCustomer[] customerArray;
    /// <summary>
    /// Starts at -1 so the first normal customer MakeCustomer advances to is index 0; normal
    /// customers then cycle through the array in order.
    /// </summary>
    private int curCustomerIndex = -1;
    public GasCustomer[] surpriseCustomerArray;

    //驚き
    private float surpriseRate = 0f;
    /// <summary>
    /// When set, the next MakeCustomer makes a surprise customer and clears the flag.
    /// </summary>
    public bool surpriseDebug = false;
    [HideInInspector]
    public bool isSuprise = false;

    //Nozzle
    [SerializeField]
    private GameObject nozzleMakerPrefab;
    [SerializeField]
    private TSGasNozzle[] normalNozzleArray;
    [SerializeField]
    private TSGasNozzle[] kanaNozzleArray;
    [SerializeField]
    private TSGasNozzle[] alphabetNozzleArray;
    [SerializeField]
    private TSGasNozzle[] horseNozzleArray;
    [SerializeField]
    private TSGasNozzle[] ufoNozzleArray;

    //current
    [HideInInspector]
    public GasVehicleBehaviour curVehicle;
    [SerializeField]
    List<TSGasNozzle> curNozzleList;
    List<TSGasNozzle> nozzleObjList;
    List<GameObject> curNozzleMakerList;

    /// <summary>
    /// The gas type of the correct nozzle picked in MakeCustomer; SETTING hands it to the vehicle
    /// as its order.
    /// </summary>
    private GasType curGasType;

    TSGasShape shape;

    public TSGasNozzle curNozzle;

    public Transform meterPivot;

    //Reset
    private int mUpdateCount = 0;

    //Set nozzle pos
    public Transform tgtLeft, tgtCenter, tgtRight, tgtRelax;

    //Explosion
    public GameObject bombPrefab;
    public AudioClip bombSE;

    //DifficultyController
    private int difficulty = 0;
    /// <summary>
    /// Counts down once per customer; from the third customer on, customers of the NORMAL group may
    /// be given kana or alphabet nozzles instead.
    /// </summary>
    private int derivedCount = 3;

    [SerializeField]
    private EaserAlpha darkAlpha;
    [HideInInspector]
    public bool isCorrect = true;

    /// <summary>
    /// Frames the meter takes to sweep during REFILL; the state then holds 100 more frames before
    /// RESULT.
    /// </summary>
    private int RefillCount = 150;

    void Start()
    {
        // Starting in BEGIN lets the first Update switch to SETTING with the counter reset.
        state = SceneState.BEGIN;
        shape = FindObjectOfType<TSGasShape>();
        curCustomerIndex = -1;
        AudioManager.Instance.PlayBGM("BGM_work");
    }

    void Update()
    {
        switch (state)
        {
            case SceneState.BEGIN:
                ChangeState(SceneState.SETTING);
                break;

            //準備
            case SceneState.SETTING:

                // Entry step. The vehicle's Awake marks it as moving during Instantiate, so the
                // arrival check below waits for it to drive in.
                if (mUpdateCount == 1)
                {
                    MakeCustomer();
                    meterPivot.rotation = Quaternion.Euler(new Vector3(0, 0, 60));
                }

                // The attendant greets the customer 15 frames after the vehicle is made.
                if (mUpdateCount == 15)
                {
                    shape.PlayShape();
                }

                //注文した
                if (!curVehicle.isMoving && mUpdateCount < 10000)
                {
                    // Once the vehicle stops, the order is set and shown a single time. Jumping
                    // the counter to 10000 stops this branch from repeating and starts a delay:
                    // stopping at frame 80 sets 10000, so the check below fires 30 frames later at
                    // 10030.
                    curVehicle.SetOrder(curGasType);
                    curVehicle.ShowOrder();
                    mUpdateCount = 10000;

                }
                if (!curVehicle.isMoving && mUpdateCount == 10030)
                {
                    ChangeState(SceneState.SELECT);
                }

                break;


            case SceneState.SELECT:

                // Entry step: the nozzles built by the makers are gathered into curNozzleList,
                // which MakeCustomer recreated empty for this customer. Each nozzle is then linked
                // to the fuel cap and slid to its relax position.
                if (mUpdateCount == 1)
                {
                    //nozzle初期化
                    foreach (GameObject nozzleMaker in curNozzleMakerList)
                    {
                        TSGasNozzle nozzle = nozzleMaker.GetComponent<GasNozzleMaker>().madeNozzleObj.GetComponent<TSGasNozzle>();
                        curNozzleList.Add(nozzle);
                    }

                    // The cap is told about the nozzles, and each nozzle about the cap, before a
                    // drag can end in a refill.
                    FindObjectOfType<GasFuelCap>().FindNozzle();
                    foreach (TSGasNozzle nozzle in curNozzleList)
                    {
                        Debug.Log("name:" + nozzle.name);
                        SpriteActivator.SetActiveTS(nozzle.gameObject, true);
                        nozzle.FindFuelCap();
                        nozzle.Appear();
                    }
                }


                // A higher difficulty hides the order bubble sooner: after 600, 400, 200, 100 or
                // 50 frames for levels 1 to 5. At level 0 the order stays visible until refilling
                // starts.
                switch (difficulty)
                {
                    case 0:
                        //なにもしない
                        break;
                    case 1:
                        //数字
                        if (mUpdateCount == 600)
                        {
                            curVehicle.HideOrder();
                        }
                        break;
                    case 2:
                        //数字
                        if (mUpdateCount == 400)
                        {
                            curVehicle.HideOrder();
                        }
                        break;
                    case 3:
                        //かな
                        if (mUpdateCount == 200)
                        {
                            curVehicle.HideOrder();
                        }
                        break;
                    case 4:
                        //かな
                        if (mUpdateCount == 100)
                        {
                            curVehicle.HideOrder();

                        }
                        break;
                    case 5:
                        //かな
                        if (mUpdateCount == 50)
                        {
                            curVehicle.HideOrder();

                        }
                        break;
                    default:
                        break;
                }

                break;

            case SceneState.REFILL:
                // Entry step, reached only through a nozzle's BeginRefilling: the other nozzles
                // slide away, every nozzle passes through SpriteActivator with false, and
                // correctness is fixed by comparing the chosen nozzle's type with the order.
                if (mUpdateCount == 1)
                {
                    foreach (TSGasNozzle nozzle in curNozzleList)
                    {
                        if (nozzle != curNozzle)
                        {
                            nozzle.Disappear();
                        }
                        SpriteActivator.SetActiveTS(nozzle.gameObject, false);
                    }
                    curVehicle.OnRefill();
                    AudioManager.Instance.PlaySE("GasStation/meter_up");
                    shape.ChangeSprite("wait");
                    isCorrect = (curNozzle.gType == curVehicle.gType);
                    curVehicle.HideOrder();
                }


                if (mUpdateCount <= RefillCount)
                {
                    // The needle angle falls linearly from 60 to -60 degrees; with RefillCount at
                    // 150, frame 75 gives 60 - 120 * 0.5 = 0.
                    Vector3 meterRot = new Vector3(0, 0, 60 - (120f * (mUpdateCount / (float)RefillCount)));
                    meterPivot.rotation = Quaternion.Euler(meterRot);
                }

                // Stops the hose refilling at the end of the sweep; the nozzle stays in place for
                // 100 more frames before RESULT.
                if (mUpdateCount == RefillCount)
                {
                    //給油終了
                    curNozzle.FinishRefilling();

                }
                if (mUpdateCount == RefillCount + 100)
                {
                    //給油終了
                    ChangeState(SceneState.RESULT);
                    curNozzle.ReturnDefPos();
                    curNozzle.Disappear();
                    FindObjectOfType<GasFuelCap>().CloseCap();
                }
                break;

            case SceneState.RESULT:
                // Plays the fanfare or wrong sound and shows the vehicle's result face once; 100
                // frames later the vehicle leaves.
                if (mUpdateCount == 1)
                {
                    if (isCorrect)
                    {
                        AudioManager.Instance.PlaySE("_Common/fanfareA", false);
                    }
                    else
                    {
                        AudioManager.Instance.PlaySE("_Common/wrong", false);
                    }
                    curVehicle.ShowResult(isCorrect);
                }

                if (mUpdateCount == 100)
                {
                    //出勤終了
                    ChangeState(SceneState.CHANGE);
                }
                break;

            case SceneState.CHANGE:
                // Entry step: MoveOut sets isMoving true, so the check below waits until the exit
                // animation clears it.
                if (mUpdateCount == 1)
                {
                    curVehicle.MoveOut(isCorrect);
                    shape.PlayShape();
                }
                if (!curVehicle.isMoving)
                {
                    // A UFO customer dimmed the scene when it was made, so the darkness fades back
                    // out here.
                    if (curVehicle.name.IndexOf("UFO") >= 0)
                    {
                        darkAlpha.EaseAlpha(0f);
                    }

                    Destroy(curVehicle.gameObject);
                    foreach (GameObject nozzleMaker in curNozzleMakerList)
                    {
                        Destroy(nozzleMaker);
                    }

                    //逆に難しく
                    if (isCorrect && difficulty < 5)
                    {
                        // Difficulty stays within 0 to 5: a correct refill raises it by one and a
                        // wrong one lowers it by one.
                        difficulty++;
                    }
                    //優しく
                    else if (!isCorrect && difficulty > 0)
                    {
                        difficulty--;
                    }

                    // Returning to SETTING makes the next customer on that state's entry frame.
                    ChangeState(SceneState.SETTING);
                }
                break;

            default:
                break;
        }

        mUpdateCount += 1;
    }



    /// <summary>
    /// Also called partway through a case; the rest of that case still runs in the same frame, with
    /// the counter at 0.
    /// </summary>
    private void ChangeState(SceneState tgtState)
    {
        state = tgtState;
        mUpdateCount = 0;
    }


    /// <summary>
    /// Called by a nozzle released near the fuel cap. Outside SELECT the call is ignored, so only
    /// the first nozzle to land starts a refill.
    /// </summary>
    public void BeginRefilling(TSGasNozzle nozzle)
    {
        if (state == SceneState.SELECT)
        {
            ChangeState(SceneState.REFILL);
            curNozzle = nozzle;
        }
    }



    /// <summary>
    /// Picks the next customer and instantiates its vehicle. It then sets up three nozzle makers at
    /// the left, centre and right targets, one of which carries the nozzle matching the order
    /// stored in curGasType.
    /// </summary>
    private void MakeCustomer()
    {
        GasCustomer customer;
        // The surprise chance grows by 0.1 with each normal customer and drops back to 0 after a
        // surprise, so at most ten normals pass in a row. The debug flag forces one surprise.
        if (UnityEngine.Random.value < surpriseRate || surpriseDebug)
        {
            surpriseDebug = false;
            //surprise
            customer = surpriseCustomerArray[UnityEngine.Random.Range(0, surpriseCustomerArray.Length)];
            GameObject vehicleObj = Instantiate(customer.vehicle.gameObject);
            curVehicle = vehicleObj.GetComponent<GasVehicleBehaviour>();
            Debug.Log(customer.vehicle.gameObject.name);
            isSuprise = true;
            surpriseRate = 0f;

            // UFO vehicles darken the scene through darkAlpha; CHANGE fades it back when the
            // vehicle leaves.
            if (customer.vehicle.gameObject.name.IndexOf("UFO") >= 0)
            {
                darkAlpha.EaseAlpha(50f);
            }
        }
        else
        {
            curCustomerIndex = (curCustomerIndex + 1) % customerArray.Length;
            customer = customerArray[curCustomerIndex];
            GameObject vehicleObj = Instantiate(customer.vehicle.gameObject);
            curVehicle = vehicleObj.GetComponent<GasVehicleBehaviour>();
            isSuprise = false;
            surpriseRate += 0.1f;
        }
        // The color is assigned before the vehicle's Start runs, and Start is where the vehicle
        // paints its sprites.
        if (customer.colors.Length > 0)
        {
            Color color = customer.colors[Random.Range(0, customer.colors.Length)];

            curVehicle.bodyColor = color;
        }

        GasGroup correctGroup = customer.gasGroup;

        //必ず発動
        if (derivedCount > 0)
        {
            derivedCount--;
        }
        // From the third customer on (derivedCount goes 3 to 2, 1, 0), a NORMAL customer keeps
        // number nozzles or switches to kana or alphabet ones, each with a one-in-three chance.
        // Customers of other groups are left alone.
        if (derivedCount == 0 && correctGroup == GasGroup.NORMAL)
        {
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    //数字
                    break;
                case 1:
                    correctGroup = GasGroup.KANA;
                    break;
                case 2:
                    correctGroup = GasGroup.ALPHABET;
                    break;
                default:
                    break;
            }
        }

        nozzleObjList = new List<TSGasNozzle>();
        switch (correctGroup)
        {
            case GasGroup.NORMAL:
                nozzleObjList = normalNozzleArray.ToList();
                break;
            case GasGroup.KANA:
                nozzleObjList = kanaNozzleArray.ToList();
                break;
            case GasGroup.ALPHABET:
                nozzleObjList = alphabetNozzleArray.ToList();
                break;
            case GasGroup.HORSE:
                nozzleObjList = horseNozzleArray.ToList();
                break;
            case GasGroup.UFO:
                nozzleObjList = ufoNozzleArray.ToList();
                break;

            default:
                break;
        }

        //randomnize
        nozzleObjList.ShuffleList();

        // The correct nozzle is moved to index 0, 1 or 2. Each group array needs at least three
        // entries for the loop below.
        int correctIndex = UnityEngine.Random.Range(0, nozzleObjList.Count());
        TSGasNozzle correctNozzleObj = nozzleObjList[correctIndex];
        curGasType = correctNozzleObj.gType;

        nozzleObjList.RemoveAt(correctIndex);//取り除く
        int insertIndex = UnityEngine.Random.Range(0, 3);
        nozzleObjList.Insert(insertIndex, correctNozzleObj);//指定したインデックスに挿入する

        curNozzleMakerList = new List<GameObject>();
        curNozzleList = new List<TSGasNozzle>();

        // Each maker gets a nozzle prefab and a slot: i of 0, 1 and 2 map to tgtLeft, tgtCenter
        // and tgtRight. Only makers kept in curNozzleMakerList are read in SELECT and destroyed in
        // CHANGE.
        for (int i = 0; i <= 2; i++)
        {
            GameObject nozzleMaker = Instantiate(nozzleMakerPrefab);
            nozzleMaker.GetComponent<GasNozzleMaker>().nozzlePrefab = nozzleObjList[i].gameObject;
            if (nozzleObjList[i] != null)
            {
                curNozzleMakerList.Add(nozzleMaker);
            }

            switch (i)
            {
                case 0:
                    nozzleMaker.transform.position = tgtLeft.position;
                    break;
                case 1:
                    nozzleMaker.transform.position = tgtCenter.position;
                    break;
                case 2:
                    nozzleMaker.transform.position = tgtRight.position;
                    break;
                default:
                    break;

            }
        }
    }
}
