/*
 * Holds the grab state that sibling touch scripts read. Touch-down stores the pointer id and sets
 * isGrabbed, touch-up clears isGrabbed, and the id is dropped on the next Update. TSElementSingle
 * adds a static slot so only one such element is held at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// なぞれる要素.
/// </summary>
public class TSElement : TSBase
{
    #region property
    public override PointerInfo Pointer { get; protected set; }
    public override bool isGrabbed { get; protected set; }

    #endregion

    #region MonoBehaviour lifecycle

    void Update()
    {
        if (!isGrabbed)
        {
            Pointer = null;
        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {
        isGrabbed = false;
        // A single-grab element disabled while held lets the next one be grabbed.
        if (TSElementSingle.grabbedElement == this) { TSElementSingle.grabbedElement = null; }
    }
    #endregion

    protected override void OnTouchBegan(PointerEventData eventData)
    {
        isGrabbed = true;
        Pointer = new PointerInfo() { Id = eventData.pointerId };
    }
    protected override void OnTouchEnd(PointerEventData eventData)
    {
        isGrabbed = false;
    }
}

/// <summary>
/// なぞれる要素.デフォルトだと同時にタッチして二重になぞることができます.
/// これは、一つのオブジェクトしかグラブしない
/// </summary>
public class TSElementSingle : TSElement
{
    #region static member
    /// <summary>
    /// Shared by every TSElementSingle: a new grab is refused while it is set, and only the
    /// holder's touch-up clears it.
    /// </summary>
    public static TSElementSingle grabbedElement = null;
    #endregion

    /// <summary>
    /// Re-declared with its own storage, and the base methods write through this override.
    /// </summary>
    public override PointerInfo Pointer { get; protected set; }

    protected override void OnTouchBegan(PointerEventData eventData)
    {
        if (grabbedElement) { return; }
        isGrabbed = true;
        grabbedElement = this;
        Pointer = new PointerInfo() { Id = eventData.pointerId };
    }

    protected override void OnTouchEnd(PointerEventData eventData)
    {
        if (grabbedElement != this) { return; }
        isGrabbed = false;
        grabbedElement = null;
    }
}
