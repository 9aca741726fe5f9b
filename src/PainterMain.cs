/*
 * Runs a matching minigame: a model is picked at random, and three horizontally scrolling rows of
 * parts (top, middle, bottom) must be lined up so every row shows that model's part. Update cycles
 * BEGIN → PAINT → RESULT, BOMB or ROCKET → CHANGE → PAINT, and timed states advance on
 * elapsedSeconds, which ChangeState resets. In PAINT, once all three row bodies have almost
 * stopped and no controller is grabbed, CheckCorrect reads the combination from PainterPartsGroup.
 * The model's combination gives RESULT, two special ones trigger bomb or rocket effects, and any
 * other returns control to the player.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PainterMain : MonoBehaviour
{

    /// <summary>
    /// Part IDs whose full-row combinations lead to the bomb and rocket effects instead of a normal
    /// result.
    /// </summary>
    const int BOMB_CORRECT_ID = 8;
    const int ROCKET_CORRECT_ID = 9;

    #region Fields
    #region SceneStates
    public SceneState state;
    public enum SceneState
    {
        BEGIN,
        PAINT,
        CORRECT,
        RESULT,
        CHANGE,
        BOMB,
        ROCKET,
    }
    #endregion

    private float elapsedSeconds;

    #region Part
    [SerializeField]
    private PainterPartsGroup curPartsGroup;
    [SerializeField]
    private List<PainterPartsController> controllerList;

    #endregion

    #region ModelParts
    [SerializeField]
    private ActiveObjectSelector modelAOS;

    /// <summary>
    /// 1-based ID of the model to match; its model object sits at this index minus one.
    /// </summary>
    [SerializeField]
    private int curCorrectID = -1;

    PainterShape shape;

    /// <summary>
    /// The previous round's ID, which the next draw excludes; it starts at 0, which the draw never
    /// yields.
    /// </summary>
    private int prevID;
    private SequencialObjectController curModelSOC;
    #endregion

    #region Case Bomb/Rocket
    [SerializeField]
    private Rigidbody2D topParts;
    [SerializeField]
    private Rigidbody2D middleParts;
    [SerializeField]
    private Rigidbody2D bottomParts;
    [SerializeField]
    private GameObject bomFlashPrefab;
    [SerializeField]
    private GameObject bomSmokePrefab;
    [SerializeField]
    private ActiveObjectSelector easelAos;
    [SerializeField]
    private PosWiggler camWiggle;
    [SerializeField]
    private GameObject rocketPrefab;
    [SerializeField]
    private GameObject easelLine;
    #endregion

    [SerializeField]
    private AudioClip successSE;
    [SerializeField]
    private AudioClip[] successNA;
    [SerializeField]
    private AudioClip surpriseNA;
    [SerializeField]
    private AudioClip explosionSE;
    [SerializeField]
    private AudioClip rocketSE;


    #endregion

    #region UnityMethods
    // Use this for initialization
    void Start()
    {
        // Controllers start disabled and are first enabled on entering PAINT.
        controllerList = FindObjectsOfType<PainterPartsController>().ToList();

        foreach (var cont in controllerList)
        {
            cont.isEnabled = false;
        }


        // BEGIN runs SetUp before shape is found, which works because only PAINT and later states
        // use shape.
        ChangeState(SceneState.BEGIN);

        shape = FindObjectOfType<PainterShape>();

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false);

    }

    private void SetUp()
    {

        // Integer Random.Range excludes the upper bound, giving 1 to objArray.Length.
        curCorrectID = Random.Range(1, modelAOS.objArray.Length + 1);
        while (curCorrectID == prevID)
            curCorrectID = Random.Range(1, modelAOS.objArray.Length + 1);
        prevID = curCorrectID;

        modelAOS.SelectObjectByIndex(curCorrectID - 1);
        curModelSOC = modelAOS.curObj.GetComponent<SequencialObjectController>();
        curModelSOC.PlaySequence("normal");

        curPartsGroup.SetUp(curCorrectID);
        easelAos.SelectObjectByIndex(0);
        easelLine.SetActive(true);


    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case SceneState.BEGIN:
                if (elapsedSeconds > 1.0f)
                {
                    ChangeState(SceneState.PAINT);
                }
                break;
            case SceneState.PAINT:
                // All three row bodies must move slower than 0.1. The check then repeats on every
                // still frame until a combination is accepted.
                if (topParts.velocity.magnitude < 0.1f)
                {
                    if (middleParts.velocity.magnitude < 0.1f)
                    {
                        if (bottomParts.velocity.magnitude < 0.1f)
                        {
                            CheckCorrect();
                        }

                    }
                }


                break;
            case SceneState.RESULT:
                // RESULT lasts 2.5 s, BOMB and ROCKET 3 s, and CHANGE 1 s.
                if (elapsedSeconds > 2.5f)
                {
                    ChangeState(SceneState.CHANGE);
                }
                break;
            case SceneState.CHANGE:
                // CHANGE drew a new model on entry, so play resumes with it.
                if (elapsedSeconds > 1.0f)
                    ChangeState(SceneState.PAINT);
                break;
            case SceneState.BOMB:
                if (elapsedSeconds > 3.0f)
                    ChangeState(SceneState.CHANGE);
                break;
            case SceneState.ROCKET:
                if (elapsedSeconds > 3.0f)
                    ChangeState(SceneState.CHANGE);
                break;
        }

        elapsedSeconds += Time.deltaTime;
    }
    #endregion


    #region OtherMethods

    private void ChangeState(SceneState tgtState)
    {
        Debug.Log("ChangeState:" + tgtState);
        state = tgtState;
        elapsedSeconds = 0;

        switch (state)
        {
            case SceneState.BEGIN:
                SetUp();
                break;

            case SceneState.PAINT:
                // Re-shows the parts group, which BOMB and ROCKET hide.
                curPartsGroup.gameObject.SetActive(true);
                ActivateControllers(true);
                shape.ChangePose(0);
                break;

            case SceneState.CORRECT:
                break;

            case SceneState.RESULT:
                ActivateControllers(false);
                shape.ChangePose(2);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(successSE);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(successNA);
                curModelSOC.PlaySequence("smile");
                break;
            case SceneState.CHANGE:
                SetUp();
                break;
            case SceneState.BOMB:
                ActivateControllers(false);
                shape.ChangePose(3);
                Destroy(Instantiate(bomFlashPrefab), 2);
                // Invoke finds the method by its name string, so renaming BombEffectForInvoke
                // stops the explosion without a compile error.
                Invoke("BombEffectForInvoke", 2);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(surpriseNA);
                break;
            case SceneState.ROCKET:
                ActivateControllers(false);
                shape.ChangePose(3);
                GameObject rocket = Instantiate(rocketPrefab);
                // Destroyed after 3 s, matching how long ROCKET lasts.
                Destroy(rocket, 3);
                rocket.GetComponent<EaserMove>().EaseMove();
                easelLine.SetActive(false);
                curPartsGroup.gameObject.SetActive(false);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(surpriseNA);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(rocketSE);
                break;
        }
    }

    /// <summary>
    /// Second stage of the bomb, 2 s after BOMB begins, when the flash is removed. It plays the
    /// sound, shakes the camera, adds 3 s of smoke, shows easel image 1 and hides the parts. SetUp
    /// later restores image 0.
    /// </summary>
    private void BombEffectForInvoke()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(explosionSE);
        camWiggle.amp = new Vector2(0.5f, 0.5f);
        camWiggle.ampDecrease = 0.9f;
        camWiggle.freq = 10;
        camWiggle.StartWiggle();
        Destroy(Instantiate(bomSmokePrefab, Vector2.zero, Quaternion.identity), 3);
        easelAos.SelectObjectByIndex(1);
        curPartsGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// True when no controller is grabbed, and also true for an empty list.
    /// </summary>
    private bool AllRelease()
    {
        bool allRelease = true;
        foreach (var cont in controllerList)
        {
            if (cont.isGrabbed)
                allRelease = false;
        }

        return allRelease;
    }

    /// <summary>
    /// The model match is tested before the bomb and rocket combinations. Controllers are switched
    /// off first and switched back on only when no combination applies.
    /// </summary>
    private void CheckCorrect()
    {
        if (AllRelease())
        {
            ActivateControllers(false);
            if (curPartsGroup.CheckCorrect(curCorrectID))
            {
                ChangeState(SceneState.RESULT);
            }
            else if (curPartsGroup.CheckCorrect(BOMB_CORRECT_ID))
            {
                Debug.Log("Bomb!");
                ChangeState(SceneState.BOMB);
            }
            else if (curPartsGroup.CheckCorrect(ROCKET_CORRECT_ID))
            {
                Debug.Log("Rocket!");
                ChangeState(SceneState.ROCKET);
            }
            else
            {
                ActivateControllers(true);
            }
        }
    }

    private void ActivateControllers(bool active)
    {
        foreach (var cont in controllerList)
        {
            cont.isEnabled = active;
        }
    }

    #endregion
}
