// Stand-in for the engine's renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, ParticleSystemRenderer),
// TextMesh, ParticleSystem and sorting layers: drawing data only, nothing is drawn. Each frame after LateUpdate a
// renderer whose bounds start or stop meeting the main camera's view sends OnBecameVisible/OnBecameInvisible.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        internal Material[] m_Materials = { new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" } };
        [NonSerialized] bool m_Visible;

        public bool isVisible { get { return m_Visible; } }

        /// <summary>The first material, made this renderer's own copy on first access (as the engine does).</summary>
        public Material material
        {
            get { return m_Materials.Length == 0 ? null : Own(0); }
            set { sharedMaterial = value; }
        }
        public Material sharedMaterial
        {
            get { return m_Materials.Length == 0 ? null : m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }
        Material Own(int i)
        {
            var m = m_Materials[i];
            if (m != null && m.owner != this) m = m_Materials[i] = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }

        /// <summary>World-space box: the local geometry box (if any) through the transform, else a point at the position.</summary>
        public virtual Bounds bounds
        {
            get
            {
                Vector3 lo, hi;
                if (!LocalBox(out lo, out hi)) return new Bounds(transform.position, Vector3.zero);
                var pts = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    pts[i] = transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
                return Enclose(pts);
            }
        }
        internal virtual bool LocalBox(out Vector3 lo, out Vector3 hi) { lo = hi = Vector3.zero; return false; }
        internal static Bounds Enclose(Vector3[] pts)
        {
            Vector3 lo = pts[0], hi = pts[0];
            foreach (var p in pts)
            {
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>
        /// Run by the frame loop after LateUpdate. A renderer is seen when it is enabled, its object active and its
        /// bounds meet the main camera's view; a change sends OnBecameVisible/OnBecameInvisible to the scripts on its
        /// object (a new renderer starts unseen). Renderers on inactive objects drop to unseen without a message.
        /// </summary>
        internal static void UpdateVisibility()
        {
            var cam = Camera.main;
            foreach (var go in Engine.objects.ToArray())
                foreach (var r in go.components.OfType<Renderer>().ToArray())
                {
                    if (r.destroyed) continue;
                    bool active = go.activeInHierarchy, seen = active && r.enabled && cam != null && cam.Sees(r.bounds);
                    if (seen == r.m_Visible) continue;
                    r.m_Visible = seen;
                    if (!active) continue;
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.destroyed) Engine.SendMessageTo(mb, seen ? "OnBecameVisible" : "OnBecameInvisible");
                }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override bool LocalBox(out Vector3 lo, out Vector3 hi)
        {
            lo = hi = Vector3.zero;
            if (sprite == null) return false;
            var b = sprite.bounds;
            lo = b.min; hi = b.max;
            return true;
        }
    }

    /// <summary>Meshes are not modelled: a MeshRenderer shows the unit quad (-0.5..0.5 in x and y) of its object.</summary>
    public sealed class MeshRenderer : Renderer
    {
        internal override bool LocalBox(out Vector3 lo, out Vector3 hi)
        {
            lo = new Vector3(-0.5f, -0.5f, 0); hi = new Vector3(0.5f, 0.5f, 0);
            return true;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        /// <summary>The box round the points (in world space, or through the transform), widened by half the widest end.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = Enclose(m_Positions.Select(p => useWorldSpace ? p : transform.TransformPoint(p)).ToArray());
                b.size += Vector3.one * Math.Max(startWidth, endWidth);
                return b;
            }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>Play state and the legacy module values; particles are not simulated. Plays on awake, as by default.</summary>
    public sealed class ParticleSystem : Component
    {
        public float startLifetime = 5f;
        public float startSize = 1f;
        public bool enableEmission = true;
        bool m_Playing = true;

        public bool isPlaying { get { return m_Playing; } }
        public void Play() { m_Playing = true; }
        /// <summary>Removes the live particles; none are simulated here.</summary>
        public void Clear() { }
    }

    /// <summary>
    /// The project's sorting layers, back to front (project settings the stand-in lacks: the names the scripts use,
    /// in a guessed order; the host may set the real one). An unknown name counts as "Default".
    /// </summary>
    public struct SortingLayer
    {
        internal static string[] order = { "Farest", "Background", "Default", "Middle", "Foreground" };
        public static int GetLayerValueFromName(string name)
        {
            int i = Array.IndexOf(order, name);
            return i >= 0 ? i : Array.IndexOf(order, "Default");
        }
    }

    public static partial class EngineHost
    {
        /// <summary>Sets the project's sorting layers, back to front ("Default" should be among them).</summary>
        public static void SetSortingLayers(params string[] backToFront) { SortingLayer.order = backToFront; }
    }
}
