/*
 * Pressing sets a big jump and jumps; releasing clears it, and since JumpUpdate reads isBigJump
 * every frame, letting go mid-air makes the shape fall sooner.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeliveryTapArea : TSBehaviour
{
    DeliveryShape shape;

    public bool isOnTouchKeep
    {
        get;
        private set;
    }

    // Use this for initialization
    void Start()
    {
        shape = FindObjectOfType<DeliveryShape>();
    }

    protected override void OnTouchBegan(PointerEventData eventData)
    {
        shape.isBigJump = true;
        shape.Jump();
    }
    protected override void OnTouchEnd(PointerEventData eventData)
    {
        shape.isBigJump = false;
    }
}
