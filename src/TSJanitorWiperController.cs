/*
 * A drag handle for a JanitorWiper. A touch moves the dragged target under the finger and starts
 * wiping, each move wipes again, and release deactivates the wiper.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSJanitorWiperController : TSDragableOther
{
    public JanitorWiper jw;

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        base.OnTouchBegan(eventData);
        // The target jumps to the touch point and keeps its own z.
        target.transform.position = new Vector3( eventData.GetWorldPosition().x, eventData.GetWorldPosition().y, target.transform.position.z);
        // With a zero offset, the base drag keeps the target exactly under the finger.
        diffFromPivot = Vector3.zero;
        jw.WipeInit();
        jw.Activate(true);
    }
    override protected void OnTouchMove(PointerEventData eventData)
    {
        base.OnTouchMove(eventData);
        jw.WipeWindow();
    }
    override protected void OnTouchEnd(PointerEventData eventData)
    {
        base.OnTouchEnd(eventData);
        jw.Activate(false);
    }
}
