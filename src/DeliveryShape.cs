/*
 * Runs a character that starts far left, eases to its default local position, and jumps up to
 * twice per airborne stretch while the scene is in RUN. Jump resets the counter when grounded, and
 * JumpStart gives fresh upward power. Update then advances the height each frame until it drops
 * below the default y. A trigger contact either reports success at the goal, stomps an obstacle
 * and bounces, or reports a failure to main.
 */
using UnityEngine;

public class DeliveryShape : MonoBehaviour, IDeliveryFailAnimation
{
    private const float INITIAL_LOCAL_POSX = -16.556f;

    private const int   JUMP_COUNT_INITIAL = 2;
    private const float JUMP_POWER_INITIAL = 0.4f;

    private const float JUMP_POWER_DAMP_BASE = 0.013f;

    private const float FOOT_POSX_MIN = -1f;
    private const float FOOT_POSY_MIN =  0f;

    private DeliveryMain main;
    private DeliveryTapArea tapArea;

    [SerializeField]
    private Animator shapeAnim;

    private EaserMoveLocal _eMoveLocal;
    public EaserMoveLocal eMoveLocal
    {
        get
        {
            if (_eMoveLocal == null)
            {
                _eMoveLocal = GetComponent<EaserMoveLocal>();
            }
            return _eMoveLocal;
        }
    }

    private bool isJump;
    private int jumpTimesRemaining;

    private Vector3 defLocalPos;

    private float curYPos;
    private float prevYPos;

    float jumpPower;

    public bool isBigJump;


    [SerializeField]
    private AudioClip jumpSE;

    public bool isTargetFailAnimation
    {
        get { return true; }
    }

    // Use this for initialization
    void Start()
    {
        main    = FindObjectOfType<DeliveryMain>();
        tapArea = FindObjectOfType<DeliveryTapArea>();

        defLocalPos = transform.localPosition;

        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (isJump) JumpUpdate();
    }
    public void Reset()
    {
        transform.localPosition = new Vector3(INITIAL_LOCAL_POSX, defLocalPos.y, defLocalPos.z);
        
        // Placed at INITIAL_LOCAL_POSX first so the ease slides it in from the left to its
        // recorded default position.
        eMoveLocal.EaseMove(defLocalPos);

        isJump   = false;
    }
    public void Ready()
    {
        shapeAnim.SetTrigger("ready");
    }
    public void Run()
    {
        shapeAnim.SetTrigger("run");
    }
    public void Goal()
    {
        shapeAnim.SetTrigger("goal");

        main.PlaySuccessNA();
    }
    public void FailAnimation()
    {
        shapeAnim.SetTrigger("fail");
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        // Unity objects convert to true only when present, so these flags tell whether the
        // collider, or one of its parents, carries the component.
        bool collideGoal  = col.gameObject.GetComponent<DeliveryGoal>();
        bool collideObstacle = col.gameObject.GetComponent<DeliveryObstacle>();
        bool collideObstacleParent = col.gameObject.GetComponentInParent<DeliveryObstacle>();

        if (collideGoal)
        {
            Debug.Log("goal");
            main.Success();
        }
        if (collideObstacle || collideObstacleParent)
        {
            DeliveryObstacle obstacle = null;
            if (collideObstacle)
            {
                obstacle = col.gameObject.GetComponent<DeliveryObstacle>();
            }
            else if (collideObstacleParent)
            {
                obstacle = col.gameObject.GetComponentInParent<DeliveryObstacle>();
            }

            if (obstacle.isFoot)
            {
                return;
            }


            // A stomp needs shape x minus obstacle x above -1 and the shape higher than the
            // obstacle: shape (0.5, 1) against obstacle (1, 0) gives -0.5 and 1, a stomp.
            bool positionXisShiftedBehind = (transform.position.x - col.gameObject.transform.position.x > FOOT_POSX_MIN);
            bool positionYisShiftedUpper  = (transform.position.y - col.gameObject.transform.position.y > FOOT_POSY_MIN);

            bool isFoot = positionXisShiftedBehind && positionYisShiftedUpper;

            Debug.Log("collidePositionX =" + (transform.position.x - col.transform.position.x));
            Debug.Log("collidePositionY =" + (transform.position.y - col.transform.position.y));

            if (isFoot)
            {
                obstacle.FootAnimation();

                // Setting two before Jump means a mid-air stomp leaves one more jump after the
                // bounce.
                jumpTimesRemaining = JUMP_COUNT_INITIAL;
                Jump();
                return;
            }

            obstacle.isTargetFailAnimation = true;
            Debug.Log("hit");
            main.Fail();
        }
    }
    public void Jump()
    {
        if (main.state != DeliveryMain.SceneState.RUN) return;

        // Counter trace: a grounded jump sets 2 then 1, a mid-air jump takes it to 0, and a third
        // press returns here.
        bool noJumpTimeRemaining = isJump && (jumpTimesRemaining == 0);

        if (!isJump)
        {
            jumpTimesRemaining  = JUMP_COUNT_INITIAL;
        }
        if (noJumpTimeRemaining)
        {
            return;
        }

        jumpTimesRemaining = jumpTimesRemaining - 1;

        JumpStart();
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(jumpSE);
    }
    void JumpStart()
    {
        shapeAnim.SetTrigger("jump");

        isJump = true;

        // Height restarts from the current y with full power, so a mid-air jump climbs again from
        // where the shape is.
        curYPos = transform.localPosition.y;
        jumpPower = JUMP_POWER_INITIAL;
    }
    void JumpEnd()
    {
        isJump = false;
    }

    void JumpUpdate()
    {
        if (isBigJump) jumpPower -= JUMP_POWER_DAMP_BASE;
        else           jumpPower -= JUMP_POWER_DAMP_BASE * 2.5f;

        prevYPos = curYPos;
        // prevYPos was just set to curYPos, so the height changes by jumpPower alone; a big jump
        // rises for about 30 frames (0.4 / 0.013) and a small one for about 12 (0.4 / 0.0325).
        curYPos = curYPos + (curYPos - prevYPos) + jumpPower;

        transform.localPosition = new Vector3(defLocalPos.x, curYPos, defLocalPos.z);

        // Landing snaps back to the default position; after success in RESULT, the run trigger is
        // set only if the animator is not already in Goal.
        if (transform.localPosition.y < defLocalPos.y)
        {
            transform.localPosition = defLocalPos;

            isJump = false;

            if (main.state == DeliveryMain.SceneState.RUN)
            {
                shapeAnim.SetTrigger("run");
            }
            if (main.state == DeliveryMain.SceneState.RESULT &&
                main.isSuccess &&
                !CheckAnimatorState("Goal"))
            {
                shapeAnim.SetTrigger("run");
            }
        }
    }
    public bool CheckAnimatorState(string stateName)
    {
        // Compares the full path hash on layer 0, so stateName must be a state directly under Base
        // Layer.
        if (GetShapeAnimatorHash() == Animator.StringToHash("Base Layer." + stateName))
        {
            return true;
        }
        return false;
    }
    int GetShapeAnimatorHash()
    {
        return shapeAnim.GetCurrentAnimatorStateInfo(0).fullPathHash;
    }
}
