// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: lifecycle messages found by name,
// coroutines (by IEnumerator and by name), Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transform; } }
        public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
        /// <summary>
        /// A plain string comparison, so a tag that is not defined just gives false here, whereas
        /// Unity reports an undefined tag as an error.
        /// </summary>
        public bool CompareTag(string t) { return gameObjectRef.tag == t; }

        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObjectRef.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObjectRef.GetComponents(type); }
        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObjectRef.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObjectRef.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObjectRef.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, onEnabledState, started;
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (destroyed || gameObjectRef == null || !gameObjectRef.activeInHierarchy || !awoken) return;
                if (value) CallOnEnable(); else CallOnDisable();
            }
        }
        public bool isActiveAndEnabled { get { return !destroyed && m_Enabled && gameObjectRef.activeInHierarchy; } }

        void CallOnEnable()
        {
            if (onEnabledState) return;
            onEnabledState = true;
            Engine.SendMessageTo(this, "OnEnable");
        }
        void CallOnDisable()
        {
            if (!onEnabledState) return;
            onEnabledState = false;
            Engine.SendMessageTo(this, "OnDisable");
        }

        internal void OnObjectActivated()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Engine.SendMessageTo(this, "Awake"); }
            if (m_Enabled && !destroyed && gameObjectRef.activeInHierarchy) CallOnEnable();
        }
        internal virtual void OnObjectDeactivated() { CallOnDisable(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            OnObjectDeactivated();
            if (awoken) Engine.SendMessageTo(this, "OnDestroy");
            base.DestroyNow();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        internal override void OnObjectDeactivated()
        {
            base.OnObjectDeactivated();
            StopAllCoroutines();
        }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            base.DestroyNow();
            StopAllCoroutines();
            CancelInvoke();
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? new object[0] : new[] { value });
            return StartCoroutine(routine, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string byName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine, byName);
        }
        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Scheduler.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Scheduler.Stop(this, c => true); }

        // ---- invoke ----
        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.time + Math.Max(0f, time), rate = -1 }); }
        /// <summary>
        /// The repeat rate is stored unchecked, whereas Unity rejects a rate of zero or below with
        /// an exception; the one-shot Invoke above is the entry stored with rate -1.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.time + Math.Max(0f, time), rate = repeatRate }); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == (object)this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
        public bool IsInvoking() { return Engine.invokes.Any(i => i.owner == (object)this); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.owner == (object)this && i.method == methodName); }
    }
}
