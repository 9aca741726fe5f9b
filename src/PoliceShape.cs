/*
 * Moves and animates the player's character. In CHASE, Update pulls it toward the shape target
 * with a damped spring and switches between Run and FastRun from the main controller's voltage.
 * PoliceMain calls AdaptThisToCurState after each state change to fire that state's animator
 * trigger. Touching the character replays the narration, and colliding with a thief moves the game
 * to CATCH.
 */
using UnityEngine;

public class PoliceShape : TSBehaviour {
    /// <summary>
    /// Not used.
    /// </summary>
    private const float ONE_TOUCH_FASTRUN_ANIM_SECONDS = 0.1f; // ボルテージ増加中のfastRun再生秒数

    PoliceMain main;

    [SerializeField]
    Animator shapeAnim;
    /// <summary>
    /// This is set on entering CHASE and cleared on the first CHASE frame, so the run trigger fires
    /// once per chase.
    /// </summary>
    bool isInitChaseState = false;

    // 揺れ
    Vector2 curVel;
    [SerializeField]
    float accFactor;
    [SerializeField]
    float velDamp;

    // RunとfastRun間の関係
    float fastAnimSeconds;


    void Start () {
        main  = FindObjectOfType<PoliceMain>();
    }
    void Update () {
        bool isStateChase = (main.state == PoliceMain.SceneState.CHASE);
        if (isStateChase) {
            MoveToTarget();
            RunAndFastRunUpdate();
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        // A Unity object converts to true only when the component is present.
        bool catchTheif = col.GetComponent<PoliceTheif>();
        if (catchTheif) {
            main.ChangeState(PoliceMain.SceneState.CATCH);
        }
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData) {
        main.PlayNA();
    }

    private void RunAndFastRunUpdate() {
        if (isInitChaseState) {
            RunAnim();
            isInitChaseState = false;
        }
        AnimatorStateInfo curState = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        bool isStateRun = (curState.nameHash == Animator.StringToHash ("Base Layer.Run"));
        bool isStateFastRun = (curState.nameHash == Animator.StringToHash ("Base Layer.FastRun"));

        // The two conditions form a hysteresis. FastRun starts above a voltage of 3 and returns to
        // Run only when the voltage has fallen all the way to 0, so between 0 and 3 whichever
        // animation is playing stays.
        if (isStateRun && main.GetVoltage() > PoliceMain.FAST_RUN_THRESHOLD) {
            FastRunAnim(); // fastRunに変更
        }
        if (isStateFastRun && main.GetVoltage() == 0) {
            RunAnim(); // Runに変更
        }

        // Animation speed follows the voltage. For example, a voltage of 2.5 plays at 3.5 times
        // speed, and the investigation and catch triggers set the speed back to 1.
        shapeAnim.speed = 1f + main.GetVoltage();
    }


    void FindAnim() {
        shapeAnim.SetTrigger("find");
    }

    void InvestigationAnim() {
        shapeAnim.SetTrigger("investigation");
        shapeAnim.speed = 1f;
    }

    void RunAnim() {
        shapeAnim.SetTrigger("run");
    }

    void FastRunAnim() {
        shapeAnim.SetTrigger("fastRun");
    }

    void CatchAnim() {
        shapeAnim.SetTrigger("catch");
        shapeAnim.speed = 1f;
    }

    void ResultAnim() {
        shapeAnim.SetTrigger("result");
    }
    void FailAnim() {
        shapeAnim.SetTrigger("fail");
    }

    /// <summary>
    /// A damped spring drives the movement. For example, with accFactor 0.1 and velDamp 0.5, a gap
    /// of 1 from rest gives a first step of 0.05.
    /// </summary>
    private void MoveToTarget() {
        Vector2 tgtPos = main.shapeTarget.transform.position;
        Vector2 curPos = transform.position;
        
        curVel += (tgtPos - curPos) * accFactor;
        curVel *= velDamp;

        curPos += curVel;
        transform.position = curPos;
    }

    public void AdaptThisToCurState() {
        switch (main.state) {
            case PoliceMain.SceneState.BEGIN: {
                // ResetTargets has already placed the target at shapeRoot, so BEGIN snaps the
                // character there.
                transform.position = main.shapeTarget.transform.position;
                break;
            }
            case PoliceMain.SceneState.INVESTIGATION: {
                InvestigationAnim();
                break;
            }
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
            case PoliceMain.SceneState.FAIL: {
                FailAnim();
                break;
            }
        }
    }

    /// <summary>
    /// FAIL switches this off and INVESTIGATION switches it back on.
    /// </summary>
    public void Activate(bool a) {
        isEnabled = a;
    }
}
