// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent calls from asset data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call wired in the data: target object, "Component.Method" (or "GameObject.SetActive"), optional constant.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string arg;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> calls = new List<PersistentCall>();

        protected void InvokePersistent(object[] args)
        {
            foreach (var c in calls.ToArray()) Call(c, args);
        }

        /// <summary>
        /// Unlike Unity, which stores a bound method and a call mode, this stub looks the method up
        /// by name on every invoke. It tries, in order, a one-parameter overload fed the converted
        /// constant, then one taking the event's first argument, then a parameterless one. A
        /// dynamic call therefore never gets more than the first event argument, where Unity passes
        /// them all.
        /// </summary>
        static void Call(PersistentCall c, object[] args)
        {
            if (c.target == null || string.IsNullOrEmpty(c.method)) return;
            int dot = c.method.LastIndexOf('.');
            string tn = c.method.Substring(0, Math.Max(0, dot)), mn = c.method.Substring(dot + 1);
            var go = c.target as GameObject ?? (c.target as Component)?.gameObject;
            object recv = go == null ? c.target : tn == "GameObject" ? go : go.components.FirstOrDefault(k => Named(k.GetType(), tn));
            if (recv == null) { Debug.LogError("Persistent call " + c.method + ": no " + tn + " on " + c.target.name); return; }
            var ms = recv.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == mn && !m.IsGenericMethodDefinition).ToList();
            MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1), none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (c.arg != null && one != null) Engine.Rethrowing(recv, one, new[] { Loader.FromString(c.arg, one.GetParameters()[0].ParameterType) });
            else if (c.arg == null && args.Length > 0 && (one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0]))) != null)
                Engine.Rethrowing(recv, one, new[] { args[0] });
            else if (none != null) Engine.Rethrowing(recv, none, null);
            else Debug.LogError("Persistent call " + c.method + ": no matching method");
        }

        static bool Named(Type t, string n)
        {
            for (; t != null; t = t.BaseType) if (t.Name == n || t.FullName == n) return true;
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        /// <summary>
        /// This UnityEvent has no AddListener or RemoveListener, which Unity's has, so only
        /// persistent calls run.
        /// </summary>
        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> ls = new List<UnityAction<T0>>();
        public UnityEvent() { }
        public void AddListener(UnityAction<T0> call) => ls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => ls.Remove(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var a in ls.ToArray()) a(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0, T1>> ls = new List<UnityAction<T0, T1>>();
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1> call) => ls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => ls.Remove(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (var a in ls.ToArray()) a(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0, T1, T2>> ls = new List<UnityAction<T0, T1, T2>>();
        public UnityEvent() { }
        public void AddListener(UnityAction<T0, T1, T2> call) => ls.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => ls.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(new object[] { arg0, arg1, arg2 });
            foreach (var a in ls.ToArray()) a(arg0, arg1, arg2);
        }
    }
}
