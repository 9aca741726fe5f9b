/*
 * Base class for items in the cashier scene. Start caches the manager and the sorting order, and
 * adds TSDragable, TSScaleBegin and TSScaleSnap where they are missing. While not grabbed,
 * AutoMove pushes scanned items to the right, or pulls touched items that have no
 * TSDragableThreshold toward the origin. The first trigger contact with a TSCashierScanner after a
 * touch scans the item and reports it to CashierStateManager.
 */
using UnityEngine;

public class TSCashierItem : TSBehaviour
{
    protected CashierStateManager sm;
    protected int defOrder;
    public int price;
    public bool isScaned;
    protected bool isLeaving;
    public bool hasTouched;
    [SerializeField]
    protected bool isSurpriseItem;
    [SerializeField]
    protected AudioClip clip;

    protected virtual void Start()
    {
        sm = FindObjectOfType<CashierStateManager>();
        defOrder = GetComponent<Renderer>().sortingOrder;

        if (!GetComponent<TSDragable>())
        {
            gameObject.AddComponent<TSDragable>();
        }
        if (!GetComponent<TSScaleBegin>())
        {
            gameObject.AddComponent<TSScaleBegin>();
        }
        if (!GetComponent<TSScaleSnap>())
        {
            gameObject.AddComponent<TSScaleSnap>();
        }
    }

    protected virtual void Update()
    {
        if (!isGrabbed)
        {
            AutoMove();
        }
    }

    protected virtual void AutoMove()
    {
        if (isLeaving)
        {
            GetComponent<Rigidbody2D>().AddForce(Vector2.right * 10f, ForceMode2D.Impulse);
        }
        else  if (hasTouched && !GetComponent<TSDragableThreshold>())
        {
            // The impulse each frame is the position times -0.2. For example, an item at (3, -1)
            // gets (-0.6, 0.2).
            GetComponent<Rigidbody2D>().AddForce(-(Vector2)transform.position * 0.2f, ForceMode2D.Impulse);
        }
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        GetComponent<Renderer>().sortingOrder = defOrder + 100;
        hasTouched = true;
    }

    protected override void OnTouchEnd(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (isLeaving)
        {
            // Once a scanned item is released, its collider is disabled.
            GetComponent<Collider2D>().enabled = false;
        }
    }


    protected virtual void OnTriggerEnter2D(Collider2D col)
    {
        // The !isLeaving check means each item is scanned only once, and hasTouched means it must
        // have been handled by the player.
        if (col.gameObject.GetComponent<TSCashierScanner>() != null && !isLeaving && hasTouched)
        {
            isScaned = true;
            isLeaving = true;

            // A scan-line copy follows the item, is masked by the item's sprite, and is destroyed
            // after 3 seconds.
            GameObject line = Instantiate(sm.scanLine, transform.position, transform.rotation);
            line.transform.localScale = transform.lossyScale;
            line.GetComponent<PositionFollower>().followObj = transform;
            line.GetComponent<SpriteMask>().sprite = this.sprite;
            Destroy(line, 3.0f);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Cashier/beep", false);
            // The item's own clip plays 0.2 seconds after the beep.
            Invoke("ItemCall", 0.2f);

            // The price is added before OnScan, so the total is already final if the scene moves
            // to RESULT.
            sm.AddPrice(price);
            sm.OnScan(isSurpriseItem);
        }
    }

    void OnBecameInvisible()
    {
    }

    private void ItemCall()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(clip);
    }
}
