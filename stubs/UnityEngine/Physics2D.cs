// Stand-in for the engine's 2D physics (Box2D in Unity): colliders with world shapes from their transform,
// Rigidbody2D integrated each fixed step (gravity, forces, drag; no collision solver), a simple hinge pin,
// raycasts/point queries on live transforms, and trigger/collision Enter/Stay/Exit messages from plain
// shape overlaps. A collider without set size/radius/points is fitted once to its SpriteRenderer's sprite
// bounds (a polygon to the sprite's rectangle); without a sprite: box 1x1, circle 0.5, polygon the unit square.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Physics2D.Simulate runs a fixed step in two phases. First it calls Step on every live
    /// Rigidbody2D that is not destroyed. Step adds gravity, force and torque to the velocities,
    /// applies drag, and moves the transform, or sends it to a queued MovePosition target; an
    /// enabled hinge then pulls the body back onto its pin. Next it builds world shapes for all
    /// live colliders and tests each pair, keeping a contact table keyed by the two colliders,
    /// ordered by instance ID, plus the trigger flag, so a pair lasts across steps while it keeps
    /// overlapping. New pairs queue Enter2D, known ones Stay2D, and entries not marked seen this
    /// step are removed and queue Exit2D; no message is sent until every pair has been tested.
    /// Shapes are rebuilt from the transform on each query, and the same Contains and Ray helpers
    /// serve overlap tests, OverlapPoint and raycasts.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }

    /// <summary>A collider's shape in world space: a circle when pts is null, else a polygon or (open) polyline.</summary>
    internal sealed class Shape2D { public Vector2[] pts; public bool closed = true; public Vector2 c; public float r; }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        Vector2 m_Offset;
        bool m_Fitted;

        public Vector2 offset { get { Fit(); return m_Offset; } set { Fit(); m_Offset = value; } }
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }
        public bool OverlapPoint(Vector2 point) { return Physics2D.Contains(Shape(), point); }

        /// <summary>Unity sizes a new collider to the sprite; here that happens once, before the shape is first used.</summary>
        protected void Fit()
        {
            if (m_Fitted) return;
            m_Fitted = true;
            var sr = GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null) { m_Offset = sr.sprite.bounds.center; FitTo(sr.sprite.bounds); }
        }
        internal abstract void FitTo(Bounds b);
        internal virtual Vector2[] LocalPoints() { return null; }
        internal virtual bool Closed { get { return true; } }
        internal virtual Shape2D Shape()
        {
            var lp = LocalPoints();
            var w = new Vector2[lp.Length];
            for (int i = 0; i < lp.Length; i++) w[i] = transform.TransformPoint(lp[i] + m_Offset);
            return new Shape2D { pts = w, closed = Closed };
        }
        /// <summary>Moment of inertia per unit mass about the centre (a box over the scaled local points).</summary>
        internal virtual float UnitInertia()
        {
            var s = transform.lossyScale;
            var lp = LocalPoints();
            float w = (lp.Max(p => p.x) - lp.Min(p => p.x)) * s.x, h = (lp.Max(p => p.y) - lp.Min(p => p.y)) * s.y;
            return (w * w + h * h) / 12f;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        public Vector2 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }
        internal override void FitTo(Bounds b) { m_Size = b.size; }
        internal override Vector2[] LocalPoints()
        {
            var h = size * 0.5f;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y), new Vector2(h.x, -h.y) };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        public float radius { get { Fit(); return m_Radius; } set { Fit(); m_Radius = value; } }
        internal override void FitTo(Bounds b) { m_Radius = Mathf.Max(b.extents.x, b.extents.y); }
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Shape2D Shape() { return new Shape2D { c = transform.TransformPoint(offset), r = WorldRadius }; }
        internal override float UnitInertia() { return WorldRadius * WorldRadius / 2f; }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) };
        public Vector2[] points { get { Fit(); return m_Points; } set { Fit(); m_Points = value; } }
        internal override void FitTo(Bounds b)
        {
            Vector2 lo = b.min, hi = b.max;
            m_Points = new[] { lo, new Vector2(lo.x, hi.y), hi, new Vector2(hi.x, lo.y) };
        }
        internal override Vector2[] LocalPoints() { return points; }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override void FitTo(Bounds b) { }
        internal override Vector2[] LocalPoints() { Fit(); return points; }
        internal override bool Closed { get { return false; } }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, drag, angularDrag = 0.05f, gravityScale = 1f, mass = 1f;
        public bool isKinematic;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque, rot, lastZ;
        [NonSerialized] bool synced;
        [NonSerialized] Vector2? movePosition;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        /// <summary>Degrees, not wrapped; it follows turns made through the transform.</summary>
        public float rotation { get { Sync(); return rot; } set { Sync(); Turn(value - rot); } }
        public float inertia { get { var c = GetComponent<Collider2D>(); return mass * (c != null ? c.UnitInertia() : 1f / 6f); } }

        float InverseInertia { get { float i = inertia; return i > 0 ? 1f / i : 0; } } // a zero-size shape cannot turn

        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Force) force += f; else velocity += f / mass;
        }
        public void AddTorque(float t) { AddTorque(t, ForceMode2D.Force); }
        public void AddTorque(float t, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Force) torque += t; else angularVelocity += t * InverseInertia * Mathf.Rad2Deg;
        }
        public void MovePosition(Vector2 p) { movePosition = p; }

        static float Wrap(float a) { a %= 360f; return a > 180f ? a - 360f : a < -180f ? a + 360f : a; }
        void Sync()
        {
            float z = transform.eulerAngles.z;
            rot = synced ? rot + Wrap(z - lastZ) : Wrap(z);
            synced = true;
            lastZ = z;
        }
        void Turn(float deg)
        {
            if (deg == 0) return;
            transform.rotation = Quaternion.AngleAxis(deg, Vector3.forward) * transform.rotation;
            rot += deg;
            lastZ = transform.eulerAngles.z;
        }

        internal void Step(float dt)
        {
            Sync();
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity += torque * InverseInertia * Mathf.Rad2Deg * dt;
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            force = Vector2.zero; torque = 0;
            var p = transform.position;
            var np = movePosition ?? (Vector2)p + velocity * dt;
            movePosition = null;
            if (np.x != p.x || np.y != p.y) transform.position = new Vector3(np.x, np.y, p.z);
            Turn(angularVelocity * dt);
            var hinge = GetComponent<HingeJoint2D>();
            if (hinge != null && hinge.enabled)
            {
                transform.position += (Vector3)(hinge.ConnectedWorld() - (Vector2)transform.TransformPoint(hinge.anchor));
                if (hinge.connectedBody == null) velocity = Vector2.zero;
            }
        }
    }

    /// <summary>Pins the body's anchor to the connected anchor (limits and motor are not modelled).</summary>
    public sealed class HingeJoint2D : Behaviour
    {
        public Vector2 anchor;
        public Rigidbody2D connectedBody;
        public bool autoConfigureConnectedAnchor = true;
        Vector2 m_ConnectedAnchor;
        [NonSerialized] bool configured;

        public Vector2 connectedAnchor
        {
            get
            {
                if (!configured && autoConfigureConnectedAnchor)
                {
                    Vector3 w = transform.TransformPoint(anchor);
                    m_ConnectedAnchor = connectedBody != null ? connectedBody.transform.InverseTransformPoint(w) : w;
                }
                configured = true;
                return m_ConnectedAnchor;
            }
            set { configured = true; m_ConnectedAnchor = value; }
        }
        internal Vector2 ConnectedWorld() { return connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor; }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point, m_Normal;
        internal float m_Distance;
        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Rigidbody2D m_Rigidbody;
        /// <summary>The other collider.</summary>
        public Collider2D collider { get { return m_Collider; } }
        public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const int IgnoreRaycastLayer = 2;

        class Contact { public Collider2D a, b; public Rigidbody2D ra, rb; public bool trigger, seen; }
        static readonly Dictionary<ValueTuple<Collider2D, Collider2D, bool>, Contact> contacts = new Dictionary<ValueTuple<Collider2D, Collider2D, bool>, Contact>();

        internal static void ResetState() { gravity = new Vector2(0, -9.81f); contacts.Clear(); }

        /// <summary>One fixed step: integrate the bodies, then raise contact messages for overlapping pairs.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.Live<Rigidbody2D>().ToList()) if (!rb.destroyed) rb.Step(dt);

            var cols = Engine.Live<Collider2D>().Select(c => new { c, rb = c.attachedRigidbody, s = c.Shape() }).ToList();
            var events = new List<KeyValuePair<string, Contact>>();
            foreach (var ct in contacts.Values) ct.seen = false;
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var x = cols[i]; var y = cols[j];
                    // Pairs are skipped only when neither collider has a body or both share one;
                    // isKinematic is never checked here, so a kinematic body overlapping a static
                    // or another kinematic collider raises OnCollision messages in this stub,
                    // whereas Unity, without full kinematic contacts, sends collision messages
                    // only when a dynamic body is involved.
                    if (x.rb == null && y.rb == null || x.rb == y.rb || !Overlap(x.s, y.s)) continue;
                    if (x.c.GetInstanceID() > y.c.GetInstanceID()) { var t = x; x = y; y = t; }
                    bool trigger = x.c.isTrigger || y.c.isTrigger;
                    var key = ValueTuple.Create(x.c, y.c, trigger);
                    Contact ct;
                    if (!contacts.TryGetValue(key, out ct))
                    {
                        contacts[key] = ct = new Contact { a = x.c, b = y.c, ra = x.rb, rb = y.rb, trigger = trigger };
                        events.Add(new KeyValuePair<string, Contact>("Enter2D", ct));
                    }
                    else events.Add(new KeyValuePair<string, Contact>("Stay2D", ct));
                    ct.seen = true;
                }
            foreach (var kv in contacts.Where(kv => !kv.Value.seen).ToList())
            {
                contacts.Remove(kv.Key);
                events.Add(new KeyValuePair<string, Contact>("Exit2D", kv.Value));
            }
            foreach (var e in events)
            {
                var ct = e.Value;
                var name = (ct.trigger ? "OnTrigger" : "OnCollision") + e.Key;
                Send(ct.a, ct.ra, name, ct.trigger ? (object)ct.b : new Collision2D { m_Collider = ct.b, m_Rigidbody = ct.rb });
                Send(ct.b, ct.rb, name, ct.trigger ? (object)ct.a : new Collision2D { m_Collider = ct.a, m_Rigidbody = ct.ra });
            }
        }

        /// <summary>To every script (enabled or not, as in Unity) on the collider's object and on its body's object.</summary>
        static void Send(Collider2D self, Rigidbody2D body, string name, object arg)
        {
            var targets = new List<GameObject> { self.gameObject };
            if (!ReferenceEquals(body, null) && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                if (go != null && go.activeInHierarchy)
                    foreach (var mb in go.GetComponents<MonoBehaviour>())
                        if (!mb.destroyed) Engine.SendMessageTo(mb, name, arg);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            return RaycastAll(origin, direction, distance).FirstOrDefault();
        }

        /// <summary>Hits sorted by distance; a zero direction returns every collider containing the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Engine.Live<Collider2D>())
            {
                if (c.gameObject.layer == IgnoreRaycastLayer) continue;
                var s = c.Shape();
                float t = 0; Vector2 n = Vector2.zero;
                if (d == Vector2.zero ? Contains(s, origin) : Ray(s, origin, d, out t, out n) && t <= distance)
                    hits.Add(new RaycastHit2D { m_Collider = c, m_Point = origin + d * t, m_Normal = n, m_Distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // ---- shape tests ----
        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
        static int SegCount(Shape2D s) { return s.closed ? s.pts.Length : s.pts.Length - 1; }
        static Vector2 P(Shape2D s, int i) { return s.pts[i % s.pts.Length]; }

        internal static bool Contains(Shape2D s, Vector2 p)
        {
            if (s.pts == null) return (p - s.c).sqrMagnitude <= s.r * s.r;
            if (!s.closed) return false;
            bool inside = false;
            for (int i = 0, j = s.pts.Length - 1; i < s.pts.Length; j = i++)
            {
                Vector2 a = s.pts[i], b = s.pts[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        static float SegDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var e = b - a;
            float t = e.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, e) / e.sqrMagnitude) : 0;
            return (p - (a + e * t)).magnitude;
        }

        static bool SegsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (d1 * d2 > 0 || d3 * d4 > 0) return false;
            if (d1 == 0 && d2 == 0) // collinear: do the spans meet?
                return Mathf.Max(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)) <= Mathf.Min(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x))
                    && Mathf.Max(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)) <= Mathf.Min(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
            return true;
        }

        static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.pts == null && b.pts == null) return (a.c - b.c).magnitude <= a.r + b.r;
            if (a.pts == null) { var t = a; a = b; b = t; }
            if (b.pts == null)
            {
                if (Contains(a, b.c)) return true;
                for (int i = 0; i < SegCount(a); i++) if (SegDistance(b.c, P(a, i), P(a, i + 1)) <= b.r) return true;
                return false;
            }
            for (int i = 0; i < SegCount(a); i++)
                for (int j = 0; j < SegCount(b); j++)
                    if (SegsCross(P(a, i), P(a, i + 1), P(b, j), P(b, j + 1))) return true;
            return Contains(a, b.pts[0]) || Contains(b, a.pts[0]);
        }

        /// <summary>First point along the ray; a ray starting inside the shape hits at distance 0.</summary>
        static bool Ray(Shape2D s, Vector2 o, Vector2 d, out float t, out Vector2 n)
        {
            t = float.PositiveInfinity; n = -d;
            if (Contains(s, o)) { t = 0; return true; }
            if (s.pts == null)
            {
                var m = o - s.c;
                float b = Vector2.Dot(m, d), disc = b * b - (m.sqrMagnitude - s.r * s.r);
                if (disc < 0 || -b - (float)Math.Sqrt(disc) < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                n = (o + d * t - s.c).normalized;
                return true;
            }
            for (int i = 0; i < SegCount(s); i++)
            {
                Vector2 a = P(s, i), e = P(s, i + 1) - a, w = a - o;
                float den = Cross(d, e);
                if (Math.Abs(den) < 1e-9f) continue;
                float ti = Cross(w, e) / den, u = Cross(w, d) / den;
                if (ti < 0 || u < 0 || u > 1 || ti >= t) continue;
                t = ti;
                n = new Vector2(-e.y, e.x).normalized;
                if (Vector2.Dot(n, d) > 0) n = -n;
            }
            return !float.IsInfinity(t);
        }
    }
}
