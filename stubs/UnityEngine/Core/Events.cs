// Stands for UnityEngine.Events: UnityAction delegates and UnityEvents with runtime and persistent (data-set) listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Persistent listeners (target and method name, set by the Resources loader) run before runtime ones.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        List<(Object target, string method)> persistent = new List<(Object, string)>();
        internal Delegate calls;

        internal void AddPersistentListener(Object target, string method) => persistent.Add((target, method));

        /// <summary>A copy for Instantiate: persistent listeners with their targets remapped, no runtime listeners.</summary>
        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(p => (p.target is not null && map.TryGetValue(p.target, out var t) ? t : p.target, p.method)).ToList();
            copy.calls = null;
            return copy;
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (var (target, method) in persistent.ToArray())
            {
                if (!target) continue;
                MethodInfo m = null;
                for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == method && x.GetParameters().Length <= args.Length)
                        .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                if (m == null) Debug.LogError("UnityEvent: no method " + method + " on " + target.GetType());
                else m.Invoke(target, args.Take(m.GetParameters().Length).ToArray());
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Only persistent listeners exist on this event here; Unity's UnityEvent also has
        /// AddListener and RemoveListener for runtime listeners, which this stub lacks.
        /// </summary>
        public void Invoke() => InvokePersistent();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// Unity also offers RemoveListener and RemoveAllListeners; this stub can only add.
        /// </summary>
        public void AddListener(UnityAction<T0> call) => calls = Delegate.Combine(calls, call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            ((UnityAction<T0>)calls)?.Invoke(arg0);
        }
    }
}
