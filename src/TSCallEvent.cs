/*
 * Fires touch events from code through Unity's ExecuteEvents, so they pass the same handler checks
 * as real input. Execute maps a TSEventType to its handler interface and can walk child objects,
 * and ExecuteAll sends one event to every object carrying a TS script.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class TSCallEvent
{
    #region static method
    // Carries the id of the pointer holding the target, so that a forced event reaches a grabbed element.
    static PointerEventData DummyPointerEventData(GameObject target)
    {
        var element = target.GetComponent<TSElement>();
        // With no element or no held pointer the id is -1, which passes only the checks that
        // accept an element nobody holds.
        return new PointerEventData(EventSystem.current) { pointerId = (element != null && element.Pointer != null) ? element.Pointer.Id : -1 };
    }

    public static void ExecuteAll(TSEventType eventType, PointerEventData eventData = null)
    {
        // Only active objects are found. Each GameObject is kept once because ExecuteEvents
        // already calls every matching component on it, so one call per script would repeat the
        // handlers.
        var scriptList = UnityEngine.Object.FindObjectsOfType<TSBase>();
        var gameObjList = new List<GameObject>();
        foreach (var script in scriptList)
        {
            if (!gameObjList.Contains(script.gameObject))
            {
                gameObjList.Add(script.gameObject);
            }
        }
        foreach (var gameObj in gameObjList)
        {
            // Passing null eventData lets each object build its own pointer id.
            Execute(gameObj, eventType, false, eventData);
        }
    }

    public static void Execute(GameObject target, TSEventType eventType, bool recursive = false, PointerEventData eventData = null)
    {
        if (eventData == null) { eventData = DummyPointerEventData(target); }

        switch (eventType)
        {
            case TSEventType.TouchBegan: ExecuteEvents.Execute<IPointerDownHandler>(target, eventData, ExecuteEvents.pointerDownHandler); break;
            case TSEventType.TouchEnd: ExecuteEvents.Execute<IPointerUpHandler>(target, eventData, ExecuteEvents.pointerUpHandler); break;
            case TSEventType.Click: ExecuteEvents.Execute<IPointerClickHandler>(target, eventData, ExecuteEvents.pointerClickHandler); break;
            case TSEventType.TouchMoveBegan: ExecuteEvents.Execute<IBeginDragHandler>(target, eventData, ExecuteEvents.beginDragHandler); break;
            case TSEventType.TouchMoveEnd: ExecuteEvents.Execute<IEndDragHandler>(target, eventData, ExecuteEvents.endDragHandler); break;
            case TSEventType.TouchMove: ExecuteEvents.Execute<IDragHandler>(target, eventData, ExecuteEvents.dragHandler); break;
            case TSEventType.TouchDrop: ExecuteEvents.Execute<IDropHandler>(target, eventData, ExecuteEvents.dropHandler); break;
            case TSEventType.TouchEnter: ExecuteEvents.Execute<IPointerEnterHandler>(target, eventData, ExecuteEvents.pointerEnterHandler); break;
            case TSEventType.TouchLeave: ExecuteEvents.Execute<IPointerExitHandler>(target, eventData, ExecuteEvents.pointerExitHandler); break;
            default: Debug.LogWarning("This EventType is not supported."); break;
        }
        if (recursive)
        {
            foreach (Transform child in target.transform)
            {
                // Children receive the parent's eventData, including a dummy built for the parent,
                // so they carry the parent's pointer id rather than their own.
                Execute(child.gameObject, eventType, recursive, eventData);
            }
        }
    }
#endregion
}
