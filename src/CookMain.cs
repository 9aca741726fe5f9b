/*
 * Runs a timing minigame in which a dish goes into a pan, tapping the pan closes the lid, and
 * tapping the lid must come as close as possible to a countdown reaching zero. Update cycles BEGIN
 * → SETTING → COOKING → RESULT → CHANGE → SETTING. BEGIN, RESULT and CHANGE advance on elapsed
 * time, SETTING waits for CookPan, and COOKING waits for CookPanFuta to call CheckResult.
 * ChangeState resets the shared elapsedSeconds clock before each state's entry work, so CurCount
 * measures time since the lid closed. Each result moves a difficulty level that lengthens the
 * target and hides more of the last counter digits.
 */
using System.Collections.Generic;
using UnityEngine;

public class CookMain : MonoBehaviour
{

    #region Fields



    #region SceneStates
    /// <summary>
    /// Current phase, read by CookPan, CookPanFuta and CookShape to decide whether a tap does
    /// anything.
    /// </summary>
    public SceneState state;
    public enum SceneState
    {
        BEGIN,
        SETTING,
        COOKING,
        RESULT,
        CHANGE,
    }

    private float elapsedSeconds;
    #endregion

    // === PanPart === //
    [SerializeField]
    private Transform panRoot;
    private CookPanFuta panFuta;

    // === DishPart === //
    [SerializeField]
    private List<CookDish> dishPrefabList;
    [SerializeField]
    private List<CookDish> dishPrefabListSurprise;
    /// <summary>
    /// Chance from 0 to 1 that a round draws from dishPrefabListSurprise; with 0.2 a surprise
    /// happens when Random.Range returns less than 0.2.
    /// </summary>
    [SerializeField]
    private float surpriseRate;
    private bool isSurprise;

    [SerializeField]
    private CookDish curDish;
    private CookDish prevDish;

    // === CookCount Part === //
    [SerializeField]
    private float curTgtSec;

    /// <summary>
    /// Scales elapsed time in CurCount; 2.0 makes the countdown run twice as fast.
    /// </summary>
    [HideInInspector]
    public float cookCountSpeedCoef = 1.0f;

    /// <summary>
    /// Setup sets this to -1 so the first COOKING frame always updates the counter.
    /// </summary>
    private int prevSecInt;

    // === Result Part === //
    private const float CORRECT_SEC_THRESHOLD = 0.9f;

    /// <summary>
    /// Counter digits below this value are hidden and make no count sound during COOKING.
    /// </summary>
    private int minVisibleNumber = 1;

    private bool isSuccess;

    private CookShape shape;

    [SerializeField]
    private ActiveObjectSelector counterAOE;
    [SerializeField]
    private GameObject steamPrefab;
    private GameObject resultSecObjet;

    [SerializeField]
    private CookResultText resultText;

    #region SE/NA
    [SerializeField]
    private AudioClip successSE;
    [SerializeField]
    private AudioClip failSE;
    [SerializeField]
    private AudioClip closeSE;
    [SerializeField]
    private AudioClip openSE;
    [SerializeField]
    private AudioClip countSE;
    [SerializeField]
    private AudioClip appearSE;

    [SerializeField]
    private AudioClip[] successNA;
    [SerializeField]
    private AudioClip[] failNA;
    [SerializeField]
    private AudioClip[] earlyFailNA;
    [SerializeField]
    private AudioClip[] normalNA;
    [SerializeField]
    private AudioClip[] nextNA;
    #endregion

    /// <summary>
    /// Latest narration handle; each PlayManageSE call receives the previous handle and its result
    /// replaces it.
    /// </summary>
    private AudioHandle handleNA;

    // === Difficulty === //
    [SerializeField]
    private int difficulty = 1;

    /// <summary>
    /// Lets the first round skip the next-round narration, since BEGIN has already played the
    /// normal one.
    /// </summary>
    private bool initFlag;

    #endregion
    #region UnityMethods

    // Use this for initialization
    void Start()
    {
        shape = FindObjectOfType<CookShape>();
        panFuta = FindObjectOfType<CookPanFuta>();
        ChangeState(SceneState.BEGIN);

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false);

    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case SceneState.BEGIN:
                if (elapsedSeconds > 1.0f)
                    ChangeState(SceneState.SETTING);
                break;
            case SceneState.SETTING:
                break;
            case SceneState.COOKING:
                // Ceiling of the remaining count: 4.3 left shows 5 and 0.2 shows 1. From -1 down
                // the value is negative, which the check below ignores.
                int sec = Mathf.CeilToInt(CurCount());

                if (sec != prevSecInt && sec >= 0)
                {
                    counterAOE.SelectObjectByIndex(sec);
                    counterAOE.transform.localScale = Vector3.one * 1.1f;
                    prevSecInt = sec;

                    // Late digits are selected and then hidden. With minVisibleNumber 2, digits 1
                    // and 0 stay invisible and silent.
                    if (sec < minVisibleNumber)
                    {
                        counterAOE.objArray[sec].SetActive(false);
                    }
                    else
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(countSE);
                    }
                }
                break;
            case SceneState.RESULT:
                // RESULT and CHANGE each last 1.5 s, so 3 s pass between the lid opening and the
                // next dish.
                if (elapsedSeconds > 1.5f)
                    ChangeState(SceneState.CHANGE);
                break;
            case SceneState.CHANGE:
                if (elapsedSeconds > 1.5f)
                    ChangeState(SceneState.SETTING);
                break;
        }

        // Added after the switch, so a state entered this frame starts with one frame of time
        // already counted.
        elapsedSeconds += Time.deltaTime;
    }
    #endregion
    #region OtherMethods

    public void ChangeState(SceneState tgtState)
    {
        Debug.Log("ChangeState:" + tgtState);
        state = tgtState;
        elapsedSeconds = 0;

        switch (state)
        {
            case SceneState.BEGIN:
                resultText.Dissapear();
                PlayNormalNA();
                break;
            case SceneState.SETTING:
                Setup();
                if (initFlag)
                    handleNA = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(nextNA, handleNA);
                else
                    initFlag = true;
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(appearSE);
                break;
            case SceneState.COOKING:
                // The lid closes just as elapsedSeconds is reset, so the countdown starts here.
                panFuta.CloseFuta();
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(closeSE);
                break;
            case SceneState.RESULT:
                panFuta.OpenFuta();
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(openSE);
                Instantiate(steamPrefab);
                break;
            case SceneState.CHANGE:
                DisappearResultSec();
                break;
        }
    }

    private void Setup()
    {
        prevSecInt = -1;
        if (curDish)
            Destroy(curDish.gameObject);

        isSurprise = surpriseRate > Random.Range(0.0f, 1.0f);

        if (isSurprise)
        {
            Debug.Log("surprise!");
            curDish = Instantiate(dishPrefabListSurprise.GetRandomOne());
        }
        else
        {
            // Both fields hold the same instance on entry, or are both null in the first round, so
            // the loop instantiates at least once.
            while (curDish == prevDish)
                curDish = Instantiate(dishPrefabList.GetRandomOne());

        }

        prevDish = curDish;

        curDish.transform.parent = panRoot;
        curDish.transform.localPosition = Vector3.zero;

        shape.ChangePose(0);

        // Integer Random.Range excludes its upper bound, so the target is 5 to 4 + difficulty
        // seconds: difficulty 1 always gives 5, and difficulty 4 gives 5 to 8.
        curTgtSec = 5 + Random.Range(0, difficulty);

        if (curTgtSec > 10.0f)
        {
            curTgtSec = 10.0f;
        }

        minVisibleNumber = difficulty - 1;

        // Capped so the top digits stay visible; difficulty 8 with a 6 s target gives 5, which
        // shows only 6 and 5.
        if (minVisibleNumber > curTgtSec - 1.0f)
        {
            minVisibleNumber = (int)(curTgtSec - 1.0f);
        }

        resultText.Dissapear();
    }

    /// <summary>
    /// Grades the remaining count when CookPanFuta is tapped. It then updates difficulty, the dish
    /// and character poses, the text and the narration, and enters RESULT. Every CurCount call here
    /// reads the same elapsedSeconds, so all checks see one value.
    /// </summary>
    public void CheckResult()
    {
        // Success is anything within 0.9 s either side of zero: great under 0.1, nice under 0.5,
        // otherwise good. For example, 0.3 left gives nice.
        if (Mathf.Abs(CurCount()) < CORRECT_SEC_THRESHOLD)
        {
            isSuccess = true;
            curDish.ChangePose(1);
            difficulty += 1;
            string result;
            if (Mathf.Abs(CurCount()) < 0.1f)
            {
                result = "great";
            }
            else if (Mathf.Abs(CurCount()) < 0.5f)
            {
                result = "nice";
            }
            else
            {
                result = "good";
            }

            resultText.Appear(result, true);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(successSE);
            if (isSurprise)
            {
                shape.ChangePose(3);
                handleNA = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(successNA, handleNA);
            }
            else
            {
                shape.ChangePose(2);
                handleNA = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(successNA, handleNA);
            }
        }
        else
        {
            isSuccess = false;
            // A positive remaining count means the lid opened early, giving dish pose 0; late
            // gives pose 2.
            if (CurCount() > 0)
            {

                curDish.ChangePose(0);
            }
            else
            {
                curDish.ChangePose(2);
            }

            shape.ChangePose(3);

            // Difficulty never drops below 1.
            if (difficulty > 1)
                difficulty -= 1;

            // Shows the signed error to one decimal, so 1.23 s early becomes +1.2 followed by the
            // seconds suffix.
            string result = CurCount() > 0 ? "+" : "-";
            result += Mathf.Abs(CurCount()).ToString("F1");
            result += "秒";

            resultText.Appear(result, false);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(failSE);

            if (CurCount() > 0)
            {
                handleNA = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(earlyFailNA, handleNA);

            }
            else
            {

                handleNA = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(failNA, handleNA);
            }
        }

        counterAOE.SelectObjectByIndex(0);
        ChangeState(SceneState.RESULT);
    }

    /// <summary>
    /// Copies the counter digit for the rounded error, clamped to 10, so -3.6 gives 4. Indexes up
    /// to 10 are read from objArray.
    /// </summary>
    private void DisplayResultSec()
    {

        int secInt = Mathf.Abs(Mathf.RoundToInt(CurCount()));

        if (secInt > 10)
        {
            secInt = 10;
        }

        Debug.Log(secInt);
        resultSecObjet = Instantiate(counterAOE.objArray[secInt]);
        resultSecObjet.SetActive(true);

    }

    private void DisappearResultSec()
    {
        Destroy(resultSecObjet);
    }

    /// <summary>
    /// Seconds left to the target, positive before it and negative after. Target 5 with 4.2 s
    /// elapsed at speed 1 gives 0.8.
    /// </summary>
    private float CurCount()
    {
        return curTgtSec - elapsedSeconds * cookCountSpeedCoef;
    }


    /// <summary>
    /// Returns the new handle so CookShape can wait for this narration to end.
    /// </summary>
    public AudioHandle PlayNormalNA()
    {
        handleNA = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(normalNA, handleNA);
        return handleNA;
    }
    #endregion
}
