/*
 * Drags the object with physics. Touch-down records where the object was grabbed relative to its
 * pivot, touch-move keeps the latest event, and while the TSElement reports a grab, each Update
 * drives the Rigidbody2D toward the finger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ドラッグ可能なものにアタッチするスクリプト
/// </summary>
public class TSDragable : TSCommon
{
    #region property & member

    [SerializeField]
    protected float rate = 1000.0f;

    protected TSBase target;

    protected PointerEventData eventData;

    protected Vector2 diffFromPivot;

    #endregion

    #region MonoBehaviour lifecycle
    protected virtual void Awake()
    {
        target = this;
    }

    void Update()
    {
        if (isGrabbed && eventData != null)
        {
            DragUpdate();
        }
        else if (!isGrabbed)
        {
            ReleaseUpdate();
        }
    }
    #endregion

    protected virtual void DragUpdate()
    {
        var rb2d = target.GetComponent<Rigidbody2D>();
        // Zeroing the velocity each frame lets the force alone set the motion; with mass 1, rate
        // 1000 and a 0.01 gap the push is 10.
        rb2d.velocity = Vector2.zero;
        var distance = CalcDistance();
        var force = rb2d.mass * rate * distance;
        rb2d.AddForce(force);
    }

    protected virtual Vector2 CalcDistance()
    {
        // Subtracting the grab offset keeps the touched point under the finger instead of snapping
        // the pivot to it.
        return (Vector2)eventData.GetWorldDistance() - diffFromPivot;
    }

    protected virtual void ReleaseUpdate()
    {

    }

    protected override void OnTouchBegan(PointerEventData eventData)
    {
        this.eventData = eventData;
        diffFromPivot = eventData.GetWorldPosition() - transform.position;
    }

    protected override void OnTouchEnd(PointerEventData eventData)
    {
        this.eventData = null;
    }

    protected override void OnTouchMove(PointerEventData eventData)
    {
        this.eventData = eventData;
    }

    public virtual void SetDiffFromPivot(Vector2 diff)
    {
        diffFromPivot = diff;
    }

}
