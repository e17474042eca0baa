// Stand-in for UnityEngine.Events: UnityAction and UnityEvent (listeners added in code or wired by
// the host as the inspector would).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> Calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        /// <summary>For Instantiate: a copy whose listeners point into the copied objects.</summary>
        internal UnityEventBase Remapped(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.Calls = Calls.Select(c => (Delegate)remap(c)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);

        public void RemoveListener(UnityAction call) => Calls.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToList()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        public void RemoveListener(UnityAction<T0> call) => Calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToList()) call(arg0);
        }
    }
}
