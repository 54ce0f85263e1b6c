// Stand-in for Unity's serializer rules: which fields are serialized, deep copies for Instantiate, no null containers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>A [Serializable] class or struct of the game (or UnityEvent), not a Unity object.</summary>
        internal static bool IsCustom(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System") && t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>
        /// Any value type in the UnityEngine namespace counts as serializable here, whereas Unity
        /// serializes only its own listed built-in structs, such as Vector3, Color, Rect or
        /// Quaternion.
        /// </summary>
        static bool Simple(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsValueType && t.Namespace == "UnityEngine" || IsCustom(t);

        internal static bool IsSerializable(Type t) =>
            Simple(t) || (t.IsArray && t.GetArrayRank() == 1 || IsList(t)) && Simple(Elem(t));

        /// <summary>Serialized fields (public or [SerializeField], not static/readonly/[NonSerialized]) through the base classes.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var r)) return r;
            var l = new List<FieldInfo>();
            // [SerializeReference] gets no special handling here: fields of abstract or interface
            // type are always skipped, whereas Unity serializes such fields by reference when they
            // carry that attribute.
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        l.Add(f);
            return cache[type] = l.ToArray();
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v == null) return Empty(t, depth);
            var vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), vt.GetElementType(), map, depth + 1), i);
                return r;
            }
            if (IsList(vt))
            {
                var r = (IList)New(vt);
                foreach (var x in (IList)v) r.Add(Copy(x, Elem(vt), map, depth + 1));
                return r;
            }
            if (!IsCustom(vt)) return v;
            var n = New(vt);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static object Empty(Type t, int depth)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t) || IsCustom(t) && !t.IsValueType && depth < 8)
            {
                var n = New(t);
                if (!IsList(t)) FillNulls(n, depth + 1);
                return n;
            }
            return null;
        }

        /// <summary>Unity never leaves a serialized array, List or [Serializable] class field null.</summary>
        internal static void FillNulls(object o, int depth)
        {
            if (depth > 8) return;
            foreach (var f in Fields(o.GetType()))
            {
                var v = f.GetValue(o);
                if (v == null) { v = Empty(f.FieldType, depth); if (v != null) f.SetValue(o, v); }
                else if (IsCustom(f.FieldType) && !f.FieldType.IsValueType) FillNulls(v, depth + 1);
            }
        }
    }
}
