// Stand-in for Unity's GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool active = true, inert, ddol, dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            nm = name;
            inert = Engine.building > 0;
            Attach(new Transform());
            if (!inert) { Engine.roots.Add(this); Engine.version++; }
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept, unlike Unity, which refuses a layer outside 0 to 31 and logs an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (tr.par == null || tr.par.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.SyncTree(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            Engine.version++;
            if (c is Transform t) { tr = t; components.Insert(0, t); }
            else components.Add(c);
        }

        /// <summary>Turns the Transform into a RectTransform, keeping parent and children.</summary>
        internal RectTransform MakeRect()
        {
            if (tr is RectTransform r) return r;
            var old = tr;
            r = new RectTransform { go = this, par = old.par, lp = old.lp, lr = old.lr, ls = old.ls };
            r.kids.AddRange(old.kids);
            foreach (var k in r.kids) k.par = r;
            if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = r;
            components[0] = r;
            tr = r;
            old.destroyed = true;
            return r;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return MakeRect();
            AddRequired(type);
            return AddRaw(type);
        }

        internal void AddRequired(Type type)
        {
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in a.types)
                    if (t != null && GetComponent(t) == null) AddComponent(t);
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Serial.FillNulls(c, 0);
            Engine.Sync(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in components) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> l, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t) l.Add(t);
            foreach (var k in g.tr.kids.ToArray()) Collect(k.go, l, inactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.par)
                if ((includeInactive || t.go.activeInHierarchy) && t.go.GetComponent<T>() is T r && r != null) return r;
            return default;
        }

        /// <summary>
        /// options is ignored, so a message with no receiver never logs anything, unlike Unity,
        /// which logs an error for a missing receiver when RequireReceiver is given.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var c in components.ToArray())
            {
                var m = Engine.FindMethod(c.GetType(), methodName, value?.GetType() ?? typeof(void));
                if (m == null || c.destroyed) continue;
                Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live, started;
        internal System.Reflection.MethodInfo[] msgs;
        internal virtual bool Enabled => true;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal override bool Enabled => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.Sync(this); }
        }
        public bool isActiveAndEnabled => live;
    }
}
