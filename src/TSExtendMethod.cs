/*
 * Extension helpers that turn a PointerEventData into world-space values, returning zero when the
 * event, its press camera or its pressed object is missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class TSExtendMethod
{
    public static Vector3 GetWorldPosition(this PointerEventData eventData)
    {
        if (eventData == null) { return Vector3.zero; }
        // The world point of the current raycast hit, which TSDragable subtracts from its pivot on
        // touch-down.
        return eventData.pointerCurrentRaycast.worldPosition;
    }

    public static Vector3 GetWorldNormal(this PointerEventData eventData)
    {
        if (eventData == null) { return Vector3.zero; }
        return eventData.pointerCurrentRaycast.worldNormal;
    }

    /// <summary>
    /// ドラッグによって移動した分のワールド座標上の移動量
    /// </summary>
    public static Vector3 GetWorldDelta(this PointerEventData eventData)
    {
        if (eventData == null || eventData.pressEventCamera == null) { return Vector3.zero; }
        var pressPos = eventData.position;
        // Example: position (100,50) with delta (10,0) converts (100,50) and (90,50) and returns
        // the difference between their world points.
        var pressOldPos = pressPos - eventData.delta;
        var pressWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(pressPos);
        var pressOldWorldPos = eventData.pressEventCamera.ScreenToWorldPoint(pressOldPos);
        return pressWorldPos - pressOldWorldPos;
    }

    /// <summary>
    /// オブジェクトのピボットと、ドラッグ位置の差
    /// eventData に取得できるのは基本スクリーン座標なので、ワールド座標で一個挟む
    /// </summary>
    public static Vector3 GetWorldDistance(this PointerEventData eventData)
    {
        // The camera converts the screen point and pointerPress supplies the object position, so
        // the result needs both.
        if (eventData == null || eventData.pressEventCamera == null || eventData.pointerPress == null) { return Vector3.zero; }
        var pressPos = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        var objPos = eventData.pointerPress.transform.position;
        return pressPos - objPos;
    }
}
