/*
 * Base for the touch scripts. Unity's EventSystem calls the public handlers, which drop an event
 * when the object's TSElement is disabled or the pointer does not match the one holding it, and
 * pass the rest to virtual OnTouch methods that subclasses override. Grab state lives in the
 * TSElement on the same GameObject: other components read Pointer and isGrabbed through it, while
 * TSElement overrides those properties to store the state itself. Enter and leave events go
 * through extra checks against live touches and against grabs held by any element.
 */
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// タッチスクリプトのベース
/// </summary>
public abstract class TSBase : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,   // 指の操作
        IBeginDragHandler, IEndDragHandler, IDragHandler, IDropHandler, // なぞる操作
        IPointerEnterHandler, IPointerExitHandler                       // 重なり
{

#region property
    
    /// <summary>
    /// Null when the Renderer is missing or is not a SpriteRenderer; the sprite property then reads
    /// null and ignores writes.
    /// </summary>
    public SpriteRenderer spriteRenderer { get { return GetComponent<Renderer>() as SpriteRenderer; } }

    public Sprite sprite
    {
        get { return (spriteRenderer != null) ? spriteRenderer.sprite : null; }
        set { if (spriteRenderer != null) { spriteRenderer.sprite = value; } }
    }

    TSElement _touchElement;
    public TSElement touchElement
    {
        get
        {
            // Looked up on first use and cached once found.
            if (_touchElement == null)
            {
                _touchElement = GetComponent<TSElement>();
            } return _touchElement;
        }
    }


    
    /// <summary>
    /// The empty setter discards writes, so only TSElement, which overrides the property, holds a
    /// pointer.
    /// </summary>
    public virtual PointerInfo Pointer { get { return touchElement.Pointer; } protected set { } }

    
    public virtual bool isGrabbed { get { return touchElement.isGrabbed; } protected set { } }

    /// <summary>
    /// Toggling this enables or disables the shared TSElement, which silences every TS script on
    /// the object.
    /// </summary>
    public bool isEnabled
    {
        get { return touchElement.enabled; }
        set { touchElement.enabled = value; }
    }
#endregion

#region core

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchBegan)) { return; }
        OnTouchBegan(eventData);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchEnd)) { return; }
        OnTouchEnd(eventData);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.Click)) { return; }
        OnClick(eventData);
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchMoveBegan)) { return; }
        OnTouchMoveBegan(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchMoveEnd)) { return; }
        OnTouchMoveEnd(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchMove)) { return; }
        OnTouchMove(eventData);
    }
    public void OnDrop(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchDrop)) { return; }
        OnTouchDrop(eventData);
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchEnter)) { return; }
        // Enter and leave pass only when a touch with this pointer id exists and is not in Began
        // or Ended phase, so a pointer with no matching touch, such as a mouse, is ignored.
        if (!IsTouchExist(eventData)) { return; }
        // Skipped while any TSElement, this object's own included, is held by the same pointer, so
        // dragging a held item over others fires none of their enter or leave handlers.
        if (IsGrabOther(eventData)) { return; }
        OnTouchEnter(eventData);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isEnabled || !IsEnablePointer(eventData, TSEventType.TouchLeave)) { return; }
        if (!IsTouchExist(eventData)) { return; }
        if (IsGrabOther(eventData)) { return; }
        OnTouchLeave(eventData);
    }
#endregion

#region virtual
    protected virtual void OnTouchBegan(PointerEventData eventData) { }
    protected virtual void OnTouchEnd(PointerEventData eventData) { }
    protected virtual void OnClick(PointerEventData eventData) { }
    protected virtual void OnTouchMoveBegan(PointerEventData eventData) { }
    protected virtual void OnTouchMoveEnd(PointerEventData eventData) { }
    protected virtual void OnTouchMove(PointerEventData eventData) { }
    protected virtual void OnTouchDrop(PointerEventData eventData) { }
    protected virtual void OnTouchEnter(PointerEventData eventData) { }
    protected virtual void OnTouchLeave(PointerEventData eventData) { }
#endregion
#region private method

    bool IsTouchExist(PointerEventData eventData)
    {
        foreach (var touch in Input.touches)
        {
            if (touch.fingerId == eventData.pointerId)
            {
                if (touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Ended)
                {
                    return true;
                }
            }
        }
        return false;
    }

    bool IsGrabOther(PointerEventData eventData)
    {
        foreach (var otherElement in FindObjectsOfType<TSElement>())
        {
            if (otherElement.isGrabbed && otherElement.Pointer.Id == eventData.pointerId) { return true; }
        }
        return false;
    }

    bool IsEnablePointer(PointerEventData eventData, TSEventType eventType)
    {
        // Began, enter and leave pass when nothing is held or the same pointer holds it, and the
        // rest need a held pointer with that id. Example: with pointer 1 holding the element, a
        // down from pointer 2 is rejected and an up from pointer 1 passes.
        switch (eventType)
        {
            case TSEventType.TouchEnter:
            case TSEventType.TouchLeave:
            case TSEventType.TouchBegan:
                return Pointer == null || Pointer.Id == eventData.pointerId;
            default:
                // TSElement clears Pointer only in its next Update, so a sibling script's
                // pointer-up in the same event still matches after TSElement's own OnTouchEnd has
                // run.
                return Pointer != null && Pointer.Id == eventData.pointerId;
        }
    }
#endregion

#region protected method

    protected void Debug_PrintEventData(PointerEventData eventData)
    {
        var builder = new System.Text.StringBuilder();
        builder.AppendLine("position:" + eventData.position.ToString())
               .AppendLine("worldPosition" + eventData.GetWorldPosition().ToString())
               .AppendLine("worldNormal" + eventData.worldNormal.ToString())
               .AppendLine("pressPosition:" + eventData.pressPosition.ToString())
               .AppendLine("delta:" + eventData.delta.ToString())
               .AppendLine("scrollDelta:" + eventData.scrollDelta.ToString())
               .AppendLine("clickCount:" + eventData.clickCount.ToString())
               .AppendLine("clickTime:" + eventData.clickTime.ToString())
               .AppendLine("pointerId:" + eventData.pointerId.ToString())
               ;
        Debug.Log(builder.ToString());
    }

    protected void Debug_PrintIfElement(string message)
    {
        // The check is on the exact type, so TSElementSingle and other subclasses do not log.
        if (this.GetType() != typeof(TSElement)) { return; }
        Debug.Log(message);
    }
#endregion

    #region inner
    public class PointerInfo
    {
        /// <summary>
        /// Copied from PointerEventData.pointerId at touch-down.
        /// </summary>
        public int Id;
    }
    #endregion
}
