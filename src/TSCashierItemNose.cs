/*
 * A cashier item that is shown only while the shape's current sequence object is named "normal" or
 * "nose". After its first drag past the threshold, it stops toggling its visibility and tells the
 * manager the nose was taken away.
 */
using UnityEngine;

public class TSCashierItemNose : TSCashierItem
{
    TSCashierShape shape;
    TSDragableThreshold tsdt;
    bool hasAppeared;

    protected override void Start()
    {
        base.Start();

        shape = FindObjectOfType<TSCashierShape>();
        tsdt = GetComponent<TSDragableThreshold>();
    }

    protected override void Update()
    {
        base.Update();
        // This runs every frame until hasAppeared is set, hiding or showing the sprite to match
        // the shape's current sequence object.
        if (!hasAppeared)
        {
            if (GetComponent<Renderer>().enabled)
            {
                //隠れるタイミング：シェイプが隠れていない
                if (shape.soc.curSeqObj.name != "normal" && shape.soc.curSeqObj.name != "nose")
                {
                    gameObject.SetActiveSprite(false);
                }
            }
            else
            {
                //現れるタイミング：シェイプが隠れている
                if (shape.soc.curSeqObj.name == "normal" || shape.soc.curSeqObj.name == "nose")
                {
                    gameObject.SetActiveSprite(true);
                }
            }
        }

    }
    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnTouchBegan(eventData);
    }

    protected override void OnTouchMove(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // This fires only on the first drag that crosses the threshold.
        if (tsdt.thresholdOver && !hasAppeared)
        {
            hasAppeared = true;
            sm.OnShapeNozeAway();
        }
    }
    protected override void OnTouchEnd(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnTouchEnd(eventData);
    }
}
