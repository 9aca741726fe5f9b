// Stand-in for the engine's 3D physics as the game uses it: Physics.Raycast against flat colliders.
// A MeshCollider is Unity's built-in Quad: local XY from -0.5 to 0.5 at z = 0, scaled and placed by its transform,
// UV (0,0) at the local (-0.5,-0.5) corner and (1,1) at (0.5,0.5) (the mesh filter is not read; hit from both sides).
// A BoxCollider is its local box (center, size); as in Unity its textureCoord is (0,0).
using System;

namespace UnityEngine
{
    public abstract class Collider : Behaviour
    {
        internal abstract Bounds LocalBox { get; }
    }

    public sealed class MeshCollider : Collider
    {
        internal override Bounds LocalBox { get { return new Bounds(Vector3.zero, new Vector3(1, 1, 0)); } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Vector2 textureCoord;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        /// <summary>The nearest collider the ray enters within maxDistance; a ray starting inside a box misses it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            var dir = direction.normalized;
            float best = maxDistance;
            foreach (var c in Engine.Live<Collider>())
            {
                if (c.gameObject.layer == 2) continue;
                var t = c.transform;
                Vector3 lo = t.InverseTransformPoint(origin), ld = t.InverseTransformPoint(origin + dir) - lo;
                var box = c.LocalBox;
                float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, mn = { box.min.x, box.min.y, box.min.z }, mx = { box.max.x, box.max.y, box.max.z };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < mn[i] || o[i] > mx[i]) exit = -1; continue; }
                    float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter > exit || enter < 0 || enter > best) continue;
                best = enter;
                var local = lo + ld * enter;
                hitInfo = new RaycastHit
                {
                    point = origin + dir * enter, distance = enter, collider = c,
                    textureCoord = c is MeshCollider ? new Vector2(local.x + 0.5f, local.y + 0.5f) : Vector2.zero,
                };
            }
            return hitInfo.collider != null;
        }
    }
}
