/*
 * A cashier item that, the first time it is dragged past its threshold, makes the character show
 * "surprise" through the manager.
 */
using UnityEngine;

public class TSCashierItemSurprise : TSCashierItem
{
    TSDragableThreshold tsdt;
    bool hasAppeared;

    protected override void Start()
    {
        base.Start();
        tsdt = GetComponent<TSDragableThreshold>();
    }

    protected override void OnTouchMove(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (tsdt.thresholdOver && !hasAppeared)
        {
            hasAppeared = true;
            sm.OnCharaSuprised();
        }
    }
}
