/*
 * Drags like TSDragable but clamps the target to a box of ±limitDistance around defPos on each
 * axis, flagging which axes hit the limit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSDragableLimited : TSDragable
{
    #region property & member
    [SerializeField]
    /// <summary>
    /// 指定座標（これは局所的座標でなくワールド座標で指定してください）
    /// </summary>
    protected Vector2 defPos;

    /// <summary>
    /// defPosからの、x座標limitDistance.xより離れたらそれ以上はいかない
    /// </summary>
    [SerializeField]
    protected Vector2 limitDistance;

    [HideInInspector]
    /// <summary>
    /// 移動制限でマウスから離れてるかどうか.
    /// </summary>
    public bool isLimitX = false;

    [HideInInspector]
    /// <summary>
    /// 移動制限でマウスから離れてるかどうか.
    /// </summary>
    public bool isLimitY = false;

    [SerializeField]
    /// <summary>
    /// Awakeの時に、defPosに開始座標をセットするか.
    /// </summary>
    bool setDefaultOnAwake = true;
    #endregion
    #region MonoBehaviour lifecycle
    protected override void Awake()
    {
        base.Awake();

        // 開始座標を指定座標に
        if (setDefaultOnAwake)
        {
            // The conversion from Vector3 to Vector2 drops z, so defPos holds only the x and y of
            // the start position.
            defPos = transform.position;
        }
    }

    #endregion

    protected override void DragUpdate()
    {
        var rb2d = target.GetComponent<Rigidbody2D>();
        rb2d.velocity = Vector2.zero;
        var distance = CalcDistance();
        var force = rb2d.mass * rate * distance;
        rb2d.AddForce(force);
    }

    protected override Vector2 CalcDistance()
    {
        // Uses the raw screen point rather than GetWorldDistance, so this value is a target
        // position, not an offset.
        var posFromTouch = (Vector2)eventData.pressEventCamera.ScreenToWorldPoint(eventData.position) - diffFromPivot;
        var posVector = posFromTouch - defPos;
        var x = posVector.x;
        var y = posVector.y;
        var limitX = false;
        var limitY = false;
        if (Mathf.Abs(x) > limitDistance.x)
        {
            x = (x > 0) ? limitDistance.x : -limitDistance.x;
            limitX = true;
        }
        if (Mathf.Abs(y) > limitDistance.y)
        {
            y = (y > 0) ? limitDistance.y : -limitDistance.y;
            limitY = true;
        }
        isLimitX = limitX;
        isLimitY = limitY;
        // Example: defPos (0,0), limits (1,1) and a target of (3,-0.5) clamp to (1,-0.5) and set
        // isLimitX. The object's current position is then subtracted to give the gap that
        // DragUpdate pushes across.
        return new Vector2(x, y) + defPos - (Vector2)transform.position;
    }

    protected override void OnTouchEnd(PointerEventData eventData)
    {
        base.OnTouchEnd(eventData);
        // The flags are cleared on release so they never report a limit for a drag that has ended.
        isLimitX = false;
        isLimitY = false;
    }

}
