/*
 * Controls the thief spawned from a house door. FindToChaseMove eases it to the thief root with a
 * full turn and a change of scale. In CHASE, once that easing has finished, it follows the thief
 * target with a damped spring; in FAIL it slides right by 0.2 each frame. Every frame it switches
 * Run and FastRun from FastRunFlag, and AdaptThisToCurState fires the animator trigger for each
 * state.
 */
using UnityEngine;

public class PoliceTheif : MonoBehaviour {

    PoliceMain main;

    [SerializeField]
    SpriteRenderer srTheif;
    bool isInitChaseState = false;
    Animator theifAnim;


    // 揺れ
    Vector2 curVel;
    [SerializeField]
    float accFactor;
    [SerializeField]
    float velDamp;

    const float FIND_TO_CHASE_ROTATE_ZROT = 360;

    public const float INITIAL_THEIF_SCALE = 1f;
    const float CHASE_THEIF_SCALE = 1f;

    EaserMoveParabola eMove;
    EaserRotate eRot;
    EaserScale eScale;

    /// <summary>
    /// References are gathered in Awake because PoliceMain calls AdaptThisToCurState immediately
    /// after Instantiate, before Start would have run.
    /// </summary>
    private void Awake() {
        main  = FindObjectOfType<PoliceMain>();
        theifAnim = GetComponent<Animator>();
        eMove = GetComponent<EaserMoveParabola>();
        eRot  = GetComponent<EaserRotate>();
        eScale = GetComponent<EaserScale>();
    }
    void Update () {
        bool isStateChase = (main.state == PoliceMain.SceneState.CHASE);
        // Following waits for the easing to finish so the spring does not fight the eased move.
        bool isMovingToTarget = eMove.isMoving;
        if (isStateChase && !isMovingToTarget) {
            MoveToTarget();
        }
        if (main.state == PoliceMain.SceneState.FAIL) {
            MoveRight();
        }
        RunAndFastRunUpdate();
    }

    private void RunAndFastRunUpdate() {
        if (isInitChaseState) {
            RunAnim();
            isInitChaseState = false;
        }
        AnimatorStateInfo curState = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        bool isStateRun = (curState.nameHash == Animator.StringToHash ("Base Layer.Run"));
        bool isStateFastRun = (curState.nameHash == Animator.StringToHash ("Base Layer.FastRun"));
        bool isFastRun = main.FastRunFlag();

        // Unlike the shape, the thief returns to Run as soon as the voltage falls to 3 or below.
        if (isStateRun && isFastRun) {
            FastRunAnim();
        }
        if (isStateFastRun && !isFastRun) {
            RunAnim();
        }
    }

    void FindAnim() {
        theifAnim.SetTrigger("find");
    }

    void RunAnim() {
        theifAnim.SetTrigger("run");
    }

    void FastRunAnim() {
        theifAnim.SetTrigger("fastRun");
    }

    void CatchAnim() {
        theifAnim.SetTrigger("catch");
    }

    void ResultAnim() {
        theifAnim.SetTrigger("result");
    }

    private void MoveToTarget() {
        Vector2 tgtPos = main.theifTarget.transform.position;
        Vector2 curPos = transform.position;
        
        curVel += (tgtPos - curPos) * accFactor;
        curVel *= velDamp;

        curPos += curVel;
        transform.position = curPos;
    }

    private void MoveRight() { // fail時には右にごり押し
        transform.position += Vector3.right*0.2f;
    }

    public void AdaptThisToCurState() {
        switch (main.state) {
            case PoliceMain.SceneState.FIND: {
                FindAnim();
                break;
            }
            case PoliceMain.SceneState.CHASE: {
                isInitChaseState = true;
                break;
            }
            case PoliceMain.SceneState.CATCH: {
                CatchAnim();
                break;
            }
            case PoliceMain.SceneState.RESULT: {
                ResultAnim();
                break;
            }
        }
    }



    public void FindToChaseMove() {
        Vector3 tgtPos        = main.theifRoot.position;
        // A 360-degree turn spins the thief once and leaves it at its starting orientation.
        Vector3 tgtRot        = new Vector3(0, 0, FIND_TO_CHASE_ROTATE_ZROT);
        Vector3 tgtScale      = new Vector3(1f, 1f, 0);

        // 大きさを変えるとerrorがでる(エラーを回避するため一旦初期化して値代入)
        transform.localScale  = Vector3.one * 0.3f;
        // The sprite moves to the Foreground sorting layer so the chasing thief draws in front.
        srTheif.sortingLayerName = "Foreground";

        eMove.EaseMove(tgtPos);
        eRot. EaseRotate(tgtRot);
        eScale.EaseScale(tgtScale);

    }
}
