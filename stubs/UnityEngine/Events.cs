// Stand-in for the Unity engine's events (namespace UnityEngine.Events): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {

    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }
        protected void Add(Delegate d) { calls.Add(d); }
        /// <summary>
        /// Removes only the first equal delegate; Unity's RemoveListener drops every runtime
        /// listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate d) {
            int i = calls.FindIndex(c => c.Equals(d));
            if (i >= 0) calls.RemoveAt(i);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() {
            foreach (var d in calls.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) {
            foreach (var d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
