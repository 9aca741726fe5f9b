// Stand-in for UnityEngine.EventSystems: the EventSystem, pointer event data, the handler interfaces,
// ExecuteEvents, the 2D physics raycaster and the touch input module (the same routing for
// StandaloneInputModule and TouchInputModule): each frame every touch is raycast, and Down/Up/Click/
// BeginDrag/Drag/EndDrag/Drop/Enter/Exit are sent in the engine's order to one live PointerEventData per touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped, and there is no used flag or Use(); Unity's
        /// BaseEventData keeps it and exposes currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int index, depth;
        /// <summary>The sorting layer's value (its place back to front), the stand-in having no layer ids.</summary>
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition, worldNormal;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId = -1;
        public Vector2 position, delta, pressPosition, scrollDelta;
        public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
        public GameObject rawPointerPress, pointerDrag, pointerEnter, lastPress;
        public List<GameObject> hovered = new List<GameObject>();
        public int clickCount;
        public float clickTime;
        public bool dragging, eligibleForClick, useDragThreshold = true;
        public InputButton button;
        GameObject m_PointerPress;

        public GameObject pointerPress
        {
            get { return m_PointerPress; }
            set { if (m_PointerPress == value) return; lastPress = m_PointerPress; m_PointerPress = value; }
        }
        public Camera pressEventCamera { get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; } }
        public Camera enterEventCamera { get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; } }
        public Vector3 worldNormal { get { return pointerCurrentRaycast.worldNormal; } }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);

        /// <summary>The target's handlers of T: its components that are T and, if behaviours, active and enabled.</summary>
        static List<T> Handlers<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return new List<T>();
            return go.components.Where(c => !c.destroyed && c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)).Cast<T>().ToList();
        }

        /// <summary>Calls the functor on every handler of T on the target (exceptions are logged); whether any was found.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>Executes on the first object from the root up its parents that handles T; returns it, or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }

    /// <summary>Hits the 2D colliders under the pointer, seen through this object's camera.</summary>
    [RequireComponent(typeof(Camera))]
    public class Physics2DRaycaster : BaseRaycaster
    {
        public override Camera eventCamera { get { return GetComponent<Camera>(); } }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = eventCamera;
            if (cam == null) return;
            Vector3 camPos = cam.transform.position, sp = eventData.position;
            // Unity's version casts along the camera's ray and keeps only hits on layers in the
            // camera's culling mask and the raycaster's event mask; here every 2D collider at the
            // pointer's world point is hit, whatever its layer.
            foreach (var hit in Physics2D.RaycastAll(cam.ScreenToWorldPoint(new Vector3(sp.x, sp.y, -camPos.z)), Vector2.zero))
            {
                var go = hit.collider.gameObject;
                var r = go.GetComponent<Renderer>();
                var wp = cam.ScreenToWorldPoint(new Vector3(sp.x, sp.y, go.transform.position.z - camPos.z));
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = go, module = this, distance = Vector3.Distance(camPos, wp), worldPosition = wp,
                    worldNormal = new Vector3(0, 0, -1), screenPosition = eventData.position, index = resultAppendList.Count,
                    sortingLayer = SortingLayer.GetLayerValueFromName(r != null ? r.sortingLayerName : "Default"),
                    sortingOrder = r != null ? r.sortingOrder : 0
                });
            }
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

        [SerializeField] int m_DragThreshold = 10;
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
        void OnDisable() { s_Systems.Remove(this); }

        /// <summary>Raycasts every active raycaster, nearest first: by raycaster priority (screen-space UI), then
        /// sorting layer, sorting order, draw depth, distance.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in FindObjectsOfType<BaseRaycaster>()) r.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) =>
            {
                // Between different raycasters Unity first compares their cameras' depth, then
                // sortOrderPriority and renderOrderPriority; here only sortOrderPriority is
                // compared, so raycasters on cameras of different depth are ordered by their hits
                // alone.
                if (a.module != b.module && a.module.sortOrderPriority != b.module.sortOrderPriority) return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
                if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
                if (a.depth != b.depth) return b.depth.CompareTo(a.depth);
                if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
                return a.index.CompareTo(b.index);
            });
        }

        /// <summary>The frame's pointer processing: the first active input module of the current EventSystem.</summary>
        internal static void ProcessFrame()
        {
            var es = current;
            // Unity's EventSystem ticks every module each frame and processes with the first one
            // whose ShouldActivateModule is true; here the first active and enabled module in
            // component order runs, with no activation check.
            var module = es == null ? null : es.GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
            if (module != null) module.Process();
        }
        internal static void ResetState() { s_Systems.Clear(); }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        [NonSerialized] readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
        [NonSerialized] readonly List<RaycastResult> m_Results = new List<RaycastResult>();

        /// <summary>The touch input module's frame: per touch, raycast, press/release, then hover and drag.</summary>
        internal void Process()
        {
            var es = GetComponent<EventSystem>();
            foreach (var touch in Input.touches)
            {
                PointerEventData p;
                bool created = !m_PointerData.TryGetValue(touch.fingerId, out p);
                if (created) m_PointerData[touch.fingerId] = p = new PointerEventData(es) { pointerId = touch.fingerId, position = touch.position };
                bool pressed = created || touch.phase == TouchPhase.Began;
                bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                p.delta = pressed ? Vector2.zero : touch.position - p.position;
                p.position = touch.position;
                p.button = PointerEventData.InputButton.Left;
                es.RaycastAll(p, m_Results);
                p.pointerCurrentRaycast = m_Results.FirstOrDefault(r => r.gameObject != null);
                m_Results.Clear();

                ProcessPress(p, pressed, released);
                if (!released) { HandlePointerExitAndEnter(p, p.pointerCurrentRaycast.gameObject); ProcessDrag(p, es); }
                else m_PointerData.Remove(touch.fingerId);
            }
        }

        static void ProcessPress(PointerEventData p, bool pressed, bool released)
        {
            var over = p.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                p.eligibleForClick = true;
                p.delta = Vector2.zero;
                p.dragging = false;
                p.useDragThreshold = true;
                p.pressPosition = p.position;
                p.pointerPressRaycast = p.pointerCurrentRaycast;
                if (p.pointerEnter != over) { HandlePointerExitAndEnter(p, over); p.pointerEnter = over; }
                var newPressed = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler)
                    ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                float time = Time.unscaledTime;
                p.clickCount = newPressed == p.lastPress && time - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
                p.pointerPress = newPressed;
                p.rawPointerPress = over;
                p.clickTime = time;
                // Unity also sends IInitializePotentialDragHandler to this drag target on press;
                // that interface does not exist here, so the target is not told before BeginDrag.
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            }
            if (released)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                var upHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (p.pointerPress == upHandler && p.eligibleForClick) ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
                else if (p.pointerDrag != null && p.dragging) ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.dropHandler);
                p.eligibleForClick = false;
                p.pointerPress = null;
                p.rawPointerPress = null;
                if (p.pointerDrag != null && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                p.dragging = false;
                p.pointerDrag = null;
                ExecuteEvents.ExecuteHierarchy(p.pointerEnter, p, ExecuteEvents.pointerExitHandler);
                p.pointerEnter = null;
            }
        }

        static void ProcessDrag(PointerEventData p, EventSystem es)
        {
            bool moving = p.IsPointerMoving();
            float th = es.pixelDragThreshold;
            if (moving && p.pointerDrag != null && !p.dragging && (!p.useDragThreshold || (p.pressPosition - p.position).sqrMagnitude >= th * th))
            {
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                p.dragging = true;
            }
            if (p.dragging && moving && p.pointerDrag != null)
            {
                if (p.pointerPress != p.pointerDrag)
                {
                    ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                    p.eligibleForClick = false;
                    p.pointerPress = null;
                    p.rawPointerPress = null;
                }
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
            }
        }

        /// <summary>Exit to the objects left (up to the common parent), Enter to the new ones, as the engine does.</summary>
        static void HandlePointerExitAndEnter(PointerEventData p, GameObject target)
        {
            if (target == null || p.pointerEnter == null)
            {
                foreach (var h in p.hovered.ToArray()) ExecuteEvents.Execute(h, p, ExecuteEvents.pointerExitHandler);
                p.hovered.Clear();
                if (target == null) { p.pointerEnter = null; return; }
            }
            if (p.pointerEnter == target) return;
            Transform common = null;
            for (var t = p.pointerEnter == null ? null : p.pointerEnter.transform; t != null && common == null; t = t.parent)
                if (target.transform.IsChildOf(t)) common = t;
            for (var t = p.pointerEnter == null ? null : p.pointerEnter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerExitHandler);
                p.hovered.Remove(t.gameObject);
            }
            p.pointerEnter = target;
            for (var t = target.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerEnterHandler);
                p.hovered.Add(t.gameObject);
            }
        }
    }

    /// <summary>
    /// Both modules route only touches here; Unity's StandaloneInputModule also handles the mouse,
    /// the scroll wheel, and keyboard or gamepad navigation, submit and cancel, none of which reach
    /// handlers in this stub.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule { }
    public class TouchInputModule : BaseInputModule { }
}
