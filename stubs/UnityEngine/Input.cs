// Stand-in for UnityEngine.Input: touches, keys and the accelerometer, set by the host and latched at the start
// of each frame (a touch is Began, then Moved/Stationary, then Ended for one frame; a key is down or up for one
// frame). The mouse follows pointer 0, as the engine simulates the mouse with the first touch.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal class HostPointer { public int id; public Vector2 pos, latched; public bool seen, released; }
        internal static readonly List<HostPointer> pointers = new List<HostPointer>();
        internal static readonly HashSet<KeyCode> pressQueue = new HashSet<KeyCode>(), releaseQueue = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), downNow = new HashSet<KeyCode>(), upNow = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Vector3 acceleration { get; internal set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return downNow.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return upNow.Contains(key); }

        public static Vector3 mousePosition { get; private set; }
        static TouchPhase? MousePhase(int button) { return s_Touches.Where(t => button == 0 && t.fingerId == 0).Select(t => (TouchPhase?)t.phase).FirstOrDefault(); }
        public static bool GetMouseButton(int button) { var p = MousePhase(button); return p != null && p != TouchPhase.Ended; }
        public static bool GetMouseButtonDown(int button) { return MousePhase(button) == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return MousePhase(button) == TouchPhase.Ended; }

        internal static void BeginFrame()
        {
            var list = new List<Touch>();
            foreach (var p in pointers.ToArray())
            {
                TouchPhase phase;
                if (!p.seen) { phase = TouchPhase.Began; p.seen = true; p.latched = p.pos; }
                else if (p.released) { phase = TouchPhase.Ended; pointers.Remove(p); }
                else phase = p.pos == p.latched ? TouchPhase.Stationary : TouchPhase.Moved;
                list.Add(new Touch { fingerId = p.id, phase = phase, position = p.pos, deltaPosition = p.pos - p.latched });
                p.latched = p.pos;
                if (p.id == 0) mousePosition = p.pos;
            }
            s_Touches = list.ToArray();

            downNow.Clear(); upNow.Clear();
            foreach (var k in pressQueue) { downNow.Add(k); held.Add(k); }
            pressQueue.Clear();
            foreach (var k in releaseQueue.Where(k => !downNow.Contains(k)).ToList()) { held.Remove(k); upNow.Add(k); releaseQueue.Remove(k); }
        }

        internal static void ResetState()
        {
            pointers.Clear(); pressQueue.Clear(); releaseQueue.Clear(); held.Clear(); downNow.Clear(); upNow.Clear();
            s_Touches = new Touch[0]; acceleration = Vector3.zero; mousePosition = Vector3.zero;
        }
    }

    public static partial class EngineHost
    {
        /// <summary>Puts pointer (finger) <paramref name="id"/> down at a screen point; it is Began next frame.</summary>
        public static void PressPointer(int id, Vector2 screenPos)
        {
            Input.pointers.RemoveAll(p => p.id == id);
            Input.pointers.Add(new Input.HostPointer { id = id, pos = screenPos, latched = screenPos });
        }
        public static void MovePointer(int id, Vector2 screenPos) { foreach (var p in Input.pointers) if (p.id == id && !p.released) p.pos = screenPos; }
        /// <summary>Lifts the pointer: Ended on the next frame after its Began, then gone.</summary>
        public static void ReleasePointer(int id) { foreach (var p in Input.pointers) if (p.id == id) p.released = true; }

        /// <summary>Presses / moves a pointer at a world point, seen through Camera.main.</summary>
        public static void PressAt(int id, Vector3 world) { PressPointer(id, Camera.main.WorldToScreenPoint(world)); }
        public static void MoveTo(int id, Vector3 world) { MovePointer(id, Camera.main.WorldToScreenPoint(world)); }

        /// <summary>Pointer 0 down at a world point for one frame, then up (one more frame).</summary>
        public static void Tap(Vector3 world) { PressAt(0, world); Step(); ReleasePointer(0); Step(); }
        /// <summary>Pointer 0 pressed at <paramref name="from"/>, moved to <paramref name="to"/> over the frames, then released.</summary>
        public static void Drag(Vector3 from, Vector3 to, int frames = 10)
        {
            PressAt(0, from); Step();
            for (int i = 1; i <= frames; i++) { MoveTo(0, from + (to - from) * (i / (float)frames)); Step(); }
            ReleasePointer(0); Step();
        }

        /// <summary>The key is down for the next frame and held until released (then up for one frame).</summary>
        public static void PressKey(KeyCode key) { Input.pressQueue.Add(key); }
        public static void ReleaseKey(KeyCode key) { Input.releaseQueue.Add(key); }
        public static void SetAcceleration(Vector3 acceleration) { Input.acceleration = acceleration; }
    }
}
