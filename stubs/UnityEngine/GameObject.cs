// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] bool active = true;
        [NonSerialized] bool wasActiveInHierarchy;
        [NonSerialized] internal bool isPrefabAsset;
        /// <summary>
        /// Tags are plain strings here, with no tag manager: assigning, CompareTag and the tag
        /// searches accept any string, and a tag no object carries gives false, null or an empty
        /// array, whereas Unity reports an error for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer in this stub; Unity accepts only 0 to 31 and reports an
        /// error for any other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool activeNow)
        {
            this.name = name;
            components.Add(new Transform { gameObjectRef = this });
            Engine.objects.Add(this);
            if (!activeNow) active = false;
            wasActiveInHierarchy = activeNow;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } internal set { active = value; } }
        public bool activeInHierarchy { get { return !destroyed && active && !isPrefabAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>Turns a hierarchy built in code into a prefab asset: out of the world, never run, active when instantiated.</summary>
        internal void MakePrefabAsset()
        {
            if (activeInHierarchy) foreach (var c in components.ToArray()) (c as Behaviour)?.OnObjectDeactivated();
            isPrefabAsset = true;
            active = true;
            wasActiveInHierarchy = false;
            foreach (var go in GetComponentsInChildren<Transform>(true)) Engine.objects.Remove(go.gameObject);
        }
        public bool CompareTag(string t) { return tag == t; }

        internal void ReplaceTransform(Transform t)
        {
            var old = transform;
            t.gameObjectRef = this;
            t.CopyPoseFrom(old);
            components[0] = t;
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            RefreshActivation();
        }

        /// <summary>Fires Awake/OnEnable/OnDisable down the hierarchy where activeInHierarchy changed.</summary>
        internal void RefreshActivation()
        {
            bool now = activeInHierarchy;
            if (now != wasActiveInHierarchy)
            {
                wasActiveInHierarchy = now;
                if (now) foreach (var c in components.ToArray()) (c as Behaviour)?.OnObjectActivated();
                else foreach (var c in components.ToArray()) (c as Behaviour)?.OnObjectDeactivated();
            }
            foreach (Transform child in transform.Children()) child.gameObject.RefreshActivation();
        }


        // ---- components ----
        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            Cloner.ApplyDefaults(c);
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == null) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            var c = AttachNew(type);
            if (activeInHierarchy) (c as Behaviour)?.OnObjectActivated();
            return c;
        }

        IEnumerable<Component> Live() { return components.Where(c => !c.destroyed); }
        public Component GetComponent(Type type) { return Live().FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return Live().FirstOrDefault(c => c.GetType().Name == type); }
        public Component[] GetComponents(Type type) { return Live().Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var res = new List<Component>();
            Collect(this, type, includeInactive, res);
            return res.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> res)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            res.AddRange(go.Live().Where(type.IsInstanceOfType));
            foreach (Transform child in go.transform.Children()) Collect(child.gameObject, type, includeInactive, res);
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var res = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) res.AddRange(t.gameObject.Live().OfType<T>());
            return res.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                any |= value == null ? Engine.SendMessageTo(mb, methodName) : Engine.SendMessageTo(mb, methodName, value);
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (var go in Engine.objects)
                    if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
                    {
                        var t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.objects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children().ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) c.DestroyNow();
            base.DestroyNow();
            transform.DetachFromParent();
            Engine.objects.Remove(this);
        }
    }
}
