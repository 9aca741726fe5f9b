/*
 * Base behaviour for a customer vehicle in the gas-station minigame. When instantiated, it finds
 * the state manager, builds a hidden order bubble and marks itself as moving. EndAnimation clears
 * isMoving; the manager waits on that flag before showing the order and again before destroying
 * the vehicle. ShowResult picks moveOutIndex, which drives both the error exit animation and
 * MoveOutSE, and fast finger drags across the body play wipe sounds in turn with a twinkle.
 */
using UnityEngine;

public class GasVehicleBehaviour : TSBehaviour
{
    //Vehicle
    protected GasStateManager sm;
    [HideInInspector]
    public bool isMoving;

    [HideInInspector]
    public GasType gType;

    public ActiveObjectSelector driver;

    [SerializeField]
    protected Transform fukiTgt;
    [SerializeField]
    protected GameObject fukiPrefab;

    protected ActiveObjectSelector orderSelector;

    public Color bodyColor;

    [SerializeField]
    protected SpriteRenderer[] coloringSprite;

    /// <summary>
    /// Set by Explosion; it stops the driver's exit face from replacing the crash face.
    /// </summary>
    protected bool isCrashed;

    //ふきふきSE
    protected Vector2 prevWipePos;
    protected Vector2 prevWipeDirection;

    [SerializeField]
    protected AudioClip[] wipeSounds;
    protected int wipeSoundsIndex;

    [SerializeField]
    protected GameObject twinklePrefab;

    /// <summary>
    /// -1 after a correct result, 0 to 3 after a wrong one.
    /// </summary>
    protected int moveOutIndex = 0;

    void Awake()
    {
        sm = FindObjectOfType<GasStateManager>();
        Setting();
        // Awake runs during Instantiate, so isMoving is already true when the manager checks it
        // later in the same frame.
        MoveIn();

        driver.SelectObjectByName("normal");

    }

    protected virtual void Setting()
    {
        // The bubble starts at zero scale and is parented to fukiTgt so it follows the vehicle;
        // ShowOrder eases it up to full size.
        GameObject fukidashi = Instantiate(fukiPrefab, fukiTgt.position, Quaternion.identity);
        fukidashi.transform.localScale = Vector3.zero;
        fukidashi.transform.parent = fukiTgt;

        orderSelector = fukidashi.GetComponent<ActiveObjectSelector>();
    }

    void Start()
    {
        // Color is applied in Start rather than Awake because the manager assigns bodyColor after
        // Instantiate returns.
        SetColor();
    }

    public void MoveIn()
    {
        isMoving = true;
    }

    public void MoveOut(bool isCorrect)
    {
        isMoving = true;

        if (isCorrect)
        {
            gameObject.GetComponent<Animator>().SetTrigger("outNormal");

        }
        else
        {
            // The error exit animation is chosen by the index ShowResult picked.
            gameObject.GetComponent<Animator>().SetInteger("outErrorIndex", moveOutIndex);
            gameObject.GetComponent<Animator>().SetTrigger("outError");
        }
        MoveOutDriver(isCorrect);
        StartEngine();
    }

    protected virtual void StartEngine()
    {
        AudioManager.Instance.PlaySE("GasStation/engine_start");
    }

    protected virtual void MoveOutDriver(bool isCorrect)
    {
        if (isCrashed)
        {
            return;
        }

        if (isCorrect)
        {
            //OK_out
            driver.SelectObjectByName("OK_out");
        }
        else
        {
            //Angry_out
            driver.SelectObjectByName("angry_out");
        }
    }


    public virtual void OnRefill()
    {

    }
    public virtual void SetOrder(GasType type)
    {
        gType = type;
        string orderName = gType.ToString();
        // Clears the bubble and then shows its child named after the gas type's enum member.
        orderSelector.InactiveAll();
        orderSelector.SelectObjectByName(orderName);

        Debug.Log("SetOrder:" + orderName);

    }

    public virtual void SetColor()
    {
        foreach (SpriteRenderer outsideSprite in coloringSprite)
        {
            outsideSprite.color = bodyColor;
        }
    }

    public virtual void ShowOrder()
    {
        driver.SelectObjectByName("order");
        orderSelector.gameObject.GetComponent<EaserScale>().EaseScale(Vector3.one);

    }

    public virtual void HideOrder()
    {

        EaserScale es = orderSelector.gameObject.GetComponent<EaserScale>();
        // Shrinks the bubble to zero with an ease-in-back over 0.25 seconds.
        es._ease = EaserEase.InBack;
        es.duration = 0.25f;
        es.EaseScale(Vector3.zero);
    }


    public virtual void ShowResult(bool isCorrect)
    {

        if (isCorrect)
        {
            driver.SelectObjectByName("OK");
            moveOutIndex = -1;

            //きらきら！
            TwinkleFX.Make(transform.position, new Vector2(3f, 3f), 1f, 10);
        }
        else
        {
            driver.SelectObjectByName("angry");
            // Random.Range with integers excludes its upper bound, so this yields 0, 1, 2 or 3,
            // the four cases in MoveOutSE.
            moveOutIndex = Random.Range(0, 4);
        }
        Debug.Log("MoveOutIndex:" + moveOutIndex);

    }

    public virtual void MoveOutSE()
    {
        string SEpath = "GasStation/";
        // -1 and 0 share the normal engine sound, and any other value falls back to it too.
        switch (moveOutIndex)
        {
            case -1:
                SEpath += "normal_engine";
                break;
            case 0:
                SEpath += "normal_engine";
                break;
            case 1:
                SEpath += "highSpeed";
                break;
            case 2:
                SEpath += "knocking";
                break;
            case 3:
                SEpath += "doun";
                break;

            default:
                SEpath += "normal_engine";
                break;
        }

        AudioManager.Instance.PlaySE(SEpath);
    }

    public virtual void EndAnimation()
    {
        isMoving = false;
    }

    public virtual void Explosion()
    {
        GameObject bomb = Instantiate(sm.bombPrefab, transform.position, Quaternion.identity);
        bomb.transform.localScale = Vector3.one * 6f;
        AudioManager.Instance.PlaySE(sm.bombSE);

        isCrashed = true;
    }

    //TouchEvents
    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {

        prevWipePos = eventData.GetWorldPosition();
        prevWipeDirection = Vector2.zero;
    }

    protected override void OnTouchMove(UnityEngine.EventSystems.PointerEventData eventData)
    {


        Vector2 currentPos = eventData.GetWorldPosition();

        // This is the distance between successive move events, not a rate per second; moving from
        // (0,0) to (0.6,0) gives 0.6, which passes the 0.5 threshold.
        float speed = Vector2.Distance(currentPos, prevWipePos);

        // A ray of no length at the finger checks whether this vehicle's collider is under it.
        RaycastHit2D hit = Physics2D.Raycast(currentPos, Vector2.zero);
        if (hit.collider != null)
        {
            Debug.Log("col:" + hit.collider.name);
        }

        bool isVehicle = hit.collider != null && hit.collider.gameObject == this.gameObject;

        if (speed > 0.5f && isVehicle)
        {

            Vector2 direction = currentPos - prevWipePos;

            // The first fast stroke on the body after a touch begins always wipes. Later strokes
            // wipe only when the direction turns by more than 30 degrees, as when a rightward
            // stroke turns upward (90 degrees).
            if (prevWipeDirection == Vector2.zero)
            {
                WipeBody(eventData.GetWorldPosition());

                prevWipeDirection = direction.normalized;
            }
            else
            {

                float dirDiff = Vector2.Angle(direction.normalized, prevWipeDirection);
                Debug.Log("dirDiff" + dirDiff + " speed:" + speed);
                if (Mathf.Abs(dirDiff) > 30f)
                {
                    WipeBody(eventData.GetWorldPosition());


                    prevWipeDirection = direction.normalized;

                }
            }

        }

        // Updated on every event, so a slow move or one off the body still resets the reference
        // point.
        prevWipePos = currentPos;


    }

    protected virtual void WipeBody(Vector2 pos)
    {
        AudioManager.Instance.PlaySE(wipeSounds[wipeSoundsIndex]);
        // Steps through the clips in order and wraps to 0 after the last.
        wipeSoundsIndex = (wipeSoundsIndex + 1) % wipeSounds.Length;
        Instantiate(twinklePrefab, pos, Quaternion.identity);
    }


}
