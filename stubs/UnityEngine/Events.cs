// Stand-in for UnityEngine.Events: UnityEvent / UnityEvent<T0> and UnityAction. Listeners are kept as
// serialized data (as inspector-wired calls are), so Instantiate copies them and a listener whose target is an
// object of the cloned hierarchy calls the clone's copy; a lambda is copied as it is.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        class Call { public Object target; public Delegate action; }

        List<Call> m_Calls = new List<Call>();

        protected void AddCall(Delegate d) { if (d != null) m_Calls.Add(new Call { target = d.Target as Object, action = d }); }
        protected void RemoveCall(Delegate d)
        {
            m_Calls.RemoveAll(c => c.action.Method == d.Method && ReferenceEquals(ReferenceEquals(c.target, null) ? c.action.Target : c.target, d.Target));
        }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        /// <summary>The listeners at the time of the call, each bound to its (possibly remapped) target.</summary>
        protected IEnumerable<Delegate> Calls()
        {
            foreach (var c in m_Calls.ToArray())
                yield return ReferenceEquals(c.target, null) || ReferenceEquals(c.target, c.action.Target)
                    ? c.action : Delegate.CreateDelegate(c.action.GetType(), c.target, c.action.Method);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }
}
