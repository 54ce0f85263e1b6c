// Stand-in for UnityEngine.Object (fake null, Destroy, Instantiate, Find) and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string nm = "";

        public string name
        {
            get => this is Component c && c.go != null ? c.go.nm : nm;
            set { if (this is Component c && c.go != null) c.go.nm = value; else nm = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Equals here is plain reference equality, so a destroyed object's Equals(null) is false,
        /// whereas Unity's Equals treats a destroyed object as null, as == does.
        /// </summary>
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroyed at the end of the frame, children with their parent.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g != null) g.transform.root.gameObject.ddol = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in Engine.ActiveObjects()) if (c is T t) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var c in Engine.ActiveObjects()) if (c is T t) l.Add(t);
            return l.ToArray();
        }
    }

    /// <summary>
    /// ScriptableObject.CreateInstance is absent here, unlike Unity.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
