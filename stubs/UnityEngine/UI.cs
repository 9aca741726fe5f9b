// Stand-in for the engine's UI (Canvas, UnityEngine.UI): canvases and graphics as data, the graphic raycaster
// (rect hit tests in draw order), Button and Toggle clicked by pointer events, and ScrollRect (drag moves the
// content; LateUpdate runs inertia and the elastic pull back inside the view). Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>A root screen-space overlay canvas covers the screen: its rect is the screen, one unit a pixel.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        /// <summary>
        /// Here the rect is matched to the screen only when the canvas is enabled, unlike Unity,
        /// which keeps a root overlay canvas sized to the screen whenever the screen changes.
        /// </summary>
        void OnEnable()
        {
            var rt = transform as RectTransform;
            if (renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas || rt == null) return;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            rt.rotation = Quaternion.identity;
            rt.localScale = Vector3.one;
        }

        /// <summary>A screen point in the rect's local space, through the camera (null: screen space is world space).</summary>
        internal static Vector2 ScreenToLocal(RectTransform rt, Vector2 screen, Camera cam)
        {
            var z = rt.position.z;
            var world = cam == null ? new Vector3(screen.x, screen.y, z) : cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, z - cam.transform.position.z));
            return rt.InverseTransformPoint(world);
        }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }
    public interface ICanvasElement { void Rebuild(CanvasUpdate executing); }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    /// <summary>Hits the raycast-target graphics of its canvas under the pointer, the last drawn first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas canvas { get { return GetComponent<Canvas>(); } }
        public override Camera eventCamera
        {
            // A screen-space camera canvas with no worldCamera gets Camera.main here, unlike
            // Unity, whose GraphicRaycaster returns null for it and falls back to Camera.main only
            // for a world-space canvas.
            get { var c = canvas; return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera != null ? c.worldCamera : Camera.main; }
        }
        public override int sortOrderPriority
        {
            get { var c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : int.MinValue; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            var cam = eventCamera;
            var graphics = c.GetComponentsInChildren<Graphic>();
            // Depth here is the graphic's index in the hierarchy walk, and no mask, CanvasGroup or
            // sprite alpha can refuse a hit. This is unlike Unity, whose raycaster takes depth
            // from the canvas's draw order and lets each ICanvasRaycastFilter on a graphic's
            // parents reject it.
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c || g.rectTransform == null) continue;
                if (!g.rectTransform.rect.Contains(Canvas.ScreenToLocal(g.rectTransform, eventData.position, cam))) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, index = resultAppendList.Count,
                    worldNormal = -g.transform.forward, screenPosition = eventData.position,
                    sortingLayer = SortingLayer.GetLayerValueFromName(c.sortingLayerName), sortingOrder = c.sortingOrder
                });
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Only the field counts here, unlike Unity, where a non-interactable CanvasGroup above the
        /// selectable also makes it non-interactable.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>
    /// Dragging moves the content with the pointer (rubber-banded past the view when elastic); when let go, the
    /// content coasts on its velocity (decelerating) and springs back inside the view. The layout rebuild (Rebuild
    /// Prelayout, Layout, PostLayout) runs at the end of the frame it is enabled in.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, ICanvasElement
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f, decelerationRate = 0.135f;

        [NonSerialized] Vector2 m_Velocity, m_PointerStartLocalCursor, m_ContentStartPosition, m_PrevPosition;
        [NonSerialized] Vector2 m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;
        [NonSerialized] bool m_Dragging;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        protected RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        /// <summary>
        /// The rebuild runs only once, at the end of the frame the ScrollRect is enabled in, unlike
        /// Unity, which queues it through the canvas update registry whenever the layout is marked
        /// dirty.
        /// </summary>
        protected override void OnEnable() { base.OnEnable(); StartCoroutine(RebuildAtEndOfFrame()); }
        IEnumerator RebuildAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            for (var u = CanvasUpdate.Prelayout; u <= CanvasUpdate.PostLayout; u++) Rebuild(u);
        }

        public virtual void Rebuild(CanvasUpdate executing)
        {
            if (executing != CanvasUpdate.PostLayout || !content) return;
            UpdateBounds();
            m_PrevPosition = content.anchoredPosition;
        }

        /// <summary>
        /// A new press does not zero the velocity here, unlike Unity, whose ScrollRect clears it on
        /// the initialize-potential-drag event. There is also no onValueChanged event, no
        /// scrollbars and no scroll-wheel handling.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !content) return;
            UpdateBounds();
            m_PointerStartLocalCursor = Canvas.ScreenToLocal(viewRect, eventData.position, eventData.pressEventCamera);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !content) return;
            UpdateBounds();
            var position = m_ContentStartPosition + Canvas.ScreenToLocal(viewRect, eventData.position, eventData.pressEventCamera) - m_PointerStartLocalCursor;
            var offset = CalculateOffset(position - content.anchoredPosition);
            position += offset;
            if (movementType == MovementType.Elastic)
                for (int a = 0; a < 2; a++)
                    if (offset[a] != 0) position[a] -= RubberDelta(offset[a], m_ViewMax[a] - m_ViewMin[a]);
            SetContentAnchoredPosition(position);
        }

        protected virtual void LateUpdate()
        {
            if (!content) return;
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                var position = content.anchoredPosition;
                for (int a = 0; a < 2; a++)
                {
                    if (movementType == MovementType.Elastic && offset[a] != 0)
                    {
                        // a critically damped spring to the bound, reached in about `elasticity` seconds
                        float omega = 2f / Mathf.Max(0.0001f, elasticity), x = omega * dt, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
                        float target = position[a] + offset[a], temp = (m_Velocity[a] - omega * offset[a]) * dt;
                        m_Velocity[a] = (m_Velocity[a] - omega * temp) * exp;
                        position[a] = target + (temp - offset[a]) * exp;
                        if (offset[a] > 0 == position[a] > target) { position[a] = target; m_Velocity[a] = 0; }
                    }
                    else if (inertia)
                    {
                        m_Velocity[a] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[a]) < 1) m_Velocity[a] = 0;
                        position[a] += m_Velocity[a] * dt;
                    }
                    else m_Velocity[a] = 0;
                }
                if (movementType == MovementType.Clamped) position += CalculateOffset(position - content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && inertia) m_Velocity += ((content.anchoredPosition - m_PrevPosition) / dt - m_Velocity) * Mathf.Clamp01(dt * 10);
            m_PrevPosition = content.anchoredPosition;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!horizontal) position.x = content.anchoredPosition.x;
            if (!vertical) position.y = content.anchoredPosition.y;
            if (position != content.anchoredPosition) { content.anchoredPosition = position; UpdateBounds(); }
        }

        /// <summary>The view's rect and the content's box in the view's space (a content smaller than the view
        /// counts as the view's size, placed by its pivot).</summary>
        void UpdateBounds()
        {
            var vr = viewRect.rect;
            m_ViewMin = new Vector2(vr.xMin, vr.yMin);
            m_ViewMax = new Vector2(vr.xMax, vr.yMax);
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            m_ContentMin = m_ContentMax = viewRect.InverseTransformPoint(corners[0]);
            for (int i = 1; i < 4; i++)
            {
                Vector2 p = viewRect.InverseTransformPoint(corners[i]);
                m_ContentMin = new Vector2(Mathf.Min(m_ContentMin.x, p.x), Mathf.Min(m_ContentMin.y, p.y));
                m_ContentMax = new Vector2(Mathf.Max(m_ContentMax.x, p.x), Mathf.Max(m_ContentMax.y, p.y));
            }
            for (int a = 0; a < 2; a++)
            {
                float view = m_ViewMax[a] - m_ViewMin[a], excess = view - (m_ContentMax[a] - m_ContentMin[a]);
                if (excess <= 0) continue;
                float centre = (m_ContentMin[a] + m_ContentMax[a]) / 2 - excess * (content.pivot[a] - 0.5f);
                m_ContentMin[a] = centre - view / 2;
                m_ContentMax[a] = centre + view / 2;
            }
        }

        /// <summary>How far the content, moved by delta, must move back to stay inside the view.</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentMin + delta, max = m_ContentMax + delta;
            if (horizontal)
            {
                if (min.x > m_ViewMin.x) offset.x = m_ViewMin.x - min.x;
                else if (max.x < m_ViewMax.x) offset.x = m_ViewMax.x - max.x;
            }
            if (vertical)
            {
                if (max.y < m_ViewMax.y) offset.y = m_ViewMax.y - max.y;
                else if (min.y > m_ViewMin.y) offset.y = m_ViewMin.y - min.y;
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * (overStretching < 0 ? -1 : 1);
        }
    }
}
