/*
 * Drag-to-refill nozzle for the gas-station minigame. Start hides its own sprite, caches its snap
 * components and sets relaxPos at its spawn x and the manager's tgtRelax height; Appear and
 * Disappear only retarget TSPositionSnap between relaxPos and the spawn position. During SELECT a
 * touch tilts it to refillRotation, and a release near the fuel cap snaps it into place and asks
 * the manager to begin refilling. gasHole comes from FindFuelCap, which the manager calls on
 * SELECT entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSGasNozzle : TSBehaviour
{
    private GasStateManager sm;

    public GasHoseRenderer ghr;

    [HideInInspector]
    public Vector3 relaxPos;

    [HideInInspector]
    public Transform nozzleTop;

    public GasType gType;
    [HideInInspector]
    public Transform gasHole;

    //Rotation
    TSRotationSnap rotSnap;

    //Position
    TSPositionSnap posSnap;

    [SerializeField]
    private float refillRotation = 120;




    void Start()
    {
        sm = FindObjectOfType<GasStateManager>();

        ghr = transform.parent.GetComponentInChildren<GasHoseRenderer>();
        GetComponent<SpriteRenderer>().enabled = false;
        relaxPos = new Vector3(transform.position.x, sm.tgtRelax.position.y, transform.position.z);
        nozzleTop = transform.Find("nozzleTop");
        rotSnap = GetComponent<TSRotationSnap>();
        posSnap = GetComponent<TSPositionSnap>();

        rotSnap.SetTgtRotation(0);

        posSnap.defPos = posSnap.tgtPos = transform.position;


    }


    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {

        if (sm.state == GasStateManager.SceneState.SELECT)
        {
            rotSnap.SetTgtRotation(refillRotation);

        }

    }
    protected override void OnTouchEnd(UnityEngine.EventSystems.PointerEventData eventData)
    {

        //給油口との距離

        if (Vector3.Distance(nozzleTop.position, gasHole.position) < 4f)
        {


            Vector2 offset = Vector2Extension.V2Rotate(nozzleTop.localPosition, refillRotation);



            // The offset is nozzleTop's local position rotated by refillRotation; subtracting it
            // from the hole places the pivot so that the tilted tip sits on the cap.
            posSnap.tgtPos = (Vector2)gasHole.position - offset;

            sm.BeginRefilling(this);
            ghr.isRefilling = true;

        }
        else
        {
            //defポジで
            ReturnDefPos();
        }
    }

    public void FindFuelCap()
    {
        gasHole = FindObjectOfType<GasFuelCap>().transform;
    }
    public void ReturnDefPos()
    {
        //force
        rotSnap.SetTgtRotation(0);
        // The nozzle turns back upright while a downward force pushes it away from the cap.
        GetComponent<Rigidbody2D>().AddForce(Vector2.up * -3000);

    }
    public void Appear()
    {
        posSnap.tgtPos = relaxPos;

    }
    public void Disappear()
    {
        posSnap.tgtPos = posSnap.defPos;
    }

    //Refillが終了した場合
    public void FinishRefilling()
    {
        ghr.isRefilling = false;
    }


}
