// Stand-in for UnityEngine.Camera and Screen: the view volume, Screen/Viewport/World conversions, Camera.main and
// rendering into a RenderTexture (which, as nothing is drawn, only clears it to the background colour).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 320f; } }
    }

    /// <summary>
    /// The camera looks along its forward axis (+Z when unrotated) from its position. Viewport (0,0) is the bottom
    /// left of the view and (1,1) the top right; screen points are viewport points times pixelWidth/pixelHeight.
    /// The z of a viewport or screen point is the depth in world units in front of the camera, so for an unrotated
    /// camera the world z is the input z plus the camera's z. The half height of the view at depth d is
    /// orthographicSize (orthographic) or d·tan(fieldOfView/2) (perspective); the half width is that times aspect.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public Color backgroundColor = new Color(49 / 255f, 77 / 255f, 121 / 255f, 5 / 255f);
        public RenderTexture targetTexture;
        internal float nearClipPlane = 0.3f, farClipPlane = 1000f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                return Engine.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelWidth / (float)pixelHeight; } }

        float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); }
        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float hh = HalfHeight(p.z);
            var local = new Vector3((p.x * 2 - 1) * hh * aspect, (p.y * 2 - 1) * hh, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = ToLocal(p);
            float hh = HalfHeight(l.z);
            return new Vector3(l.x / (hh * aspect) / 2 + 0.5f, l.y / hh / 2 + 0.5f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z)); }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>Whether a world box meets the view volume (between the clip planes; for perspective, tested
        /// against the view's cross-section at the box's farthest depth).</summary>
        internal bool Sees(Bounds b)
        {
            Vector3 lo = b.min, hi = b.max;
            var pts = new Vector3[8];
            for (int i = 0; i < 8; i++)
                pts[i] = ToLocal(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
            var l = Renderer.Enclose(pts);
            Vector3 lmin = l.min, lmax = l.max;
            if (lmax.z < nearClipPlane || lmin.z > farClipPlane) return false;
            float hh = HalfHeight(Math.Min(lmax.z, farClipPlane)), hw = hh * aspect;
            return lmin.x <= hw && lmax.x >= -hw && lmin.y <= hh && lmax.y >= -hh;
        }

        /// <summary>Renders into targetTexture: nothing is drawn, so the target is cleared to backgroundColor.</summary>
        public void Render()
        {
            if (targetTexture == null) return;
            var px = targetTexture.pixels;
            for (int i = 0; i < px.Length; i++) px[i] = backgroundColor;
        }
    }
}
