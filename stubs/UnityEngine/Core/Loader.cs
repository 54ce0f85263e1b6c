// Stand-in for Unity's asset database: reads JSON assets (Resources) and scenes in the format the README describes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Loader
    {
        class Ctx { public readonly List<GameObject> roots = new List<GameObject>(); public readonly List<(object, JsonElement)> todo = new List<(object, JsonElement)>(); }

        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();
        static Dictionary<string, Type> byFull;
        static Dictionary<string, List<Type>> byShort;

        internal static void Reset() { assets.Clear(); placeholders.Clear(); }

        static JsonElement Read(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            return doc.RootElement.Clone();
        }

        /// <summary>Resources asset by path (cached): a prefab's inert root GameObject or an asset object.</summary>
        internal static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var a)) return a;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return assets[path] = null;
            var e = Read(file);
            var ctx = new Ctx();
            Engine.building++;
            try
            {
                if (e.TryGetProperty("type", out var tn))
                {
                    var t = FindType(tn.GetString());
                    if (t == null) return assets[path] = null;
                    var o = (Object)Serial.New(t);
                    o.nm = Path.GetFileName(path);
                    assets[path] = o;
                    Serial.FillNulls(o, 0);
                    if (e.TryGetProperty("fields", out var f)) ctx.todo.Add((o, f));
                }
                else assets[path] = Build(e, null, ctx);
                foreach (var (o, f) in ctx.todo) Apply(o, f, ctx);
            }
            finally { Engine.building--; }
            return assets[path];
        }

        /// <summary>Builds a scene file's roots and wakes them (Awake/OnEnable in file order).</summary>
        internal static void LoadScene(string file)
        {
            var ctx = new Ctx();
            Engine.building++;
            try
            {
                foreach (var r in Read(file).GetProperty("roots").EnumerateArray()) Build(r, null, ctx);
                foreach (var (o, f) in ctx.todo) Apply(o, f, ctx);
            }
            finally { Engine.building--; }
            Engine.Activate(ctx.roots);
        }

        static GameObject Build(JsonElement e, Transform parent, Ctx ctx)
        {
            GameObject g;
            bool hasRect = e.TryGetProperty("rect", out var rect);
            if (e.TryGetProperty("prefab", out var pf))
            {
                var src = Load(pf.GetString()) as GameObject;
                if (src == null) Debug.LogError("Prefab not found: " + pf.GetString());
                g = src != null ? Engine.CloneTree(src, new Dictionary<Object, Object>()) : new GameObject(pf.GetString());
                if (e.TryGetProperty("name", out var n)) g.nm = n.GetString();
            }
            else g = new GameObject(e.GetProperty("name").GetString());
            if (parent != null) { g.tr.par = parent; parent.kids.Add(g.tr); } else ctx.roots.Add(g);
            if (e.TryGetProperty("active", out var act)) g.active = act.GetBoolean();
            if (e.TryGetProperty("layer", out var layer)) g.layer = layer.GetInt32();
            if (e.TryGetProperty("position", out var pos)) g.tr.lp = (Vector3)Convert(pos, typeof(Vector3), ctx, null);
            if (e.TryGetProperty("rotation", out var rot)) g.tr.lr = (Quaternion)Convert(rot, typeof(Quaternion), ctx, null);
            if (e.TryGetProperty("scale", out var sc)) g.tr.ls = (Vector3)Convert(sc, typeof(Vector3), ctx, null);
            if (hasRect) Apply(g.MakeRect(), rect, ctx);
            if (e.TryGetProperty("components", out var comps))
            {
                var added = new List<Component>();
                foreach (var c in comps.EnumerateArray())
                {
                    var t = FindType(c.GetProperty("type").GetString());
                    if (t == null) continue;
                    var k = t == typeof(RectTransform) ? g.MakeRect() : g.AddRaw(t);
                    added.Add(k);
                    if (c.TryGetProperty("fields", out var f)) ctx.todo.Add((k, f));
                }
                foreach (var k in added) g.AddRequired(k.GetType());
            }
            if (e.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) Build(c, g.tr, ctx);
            return g;
        }

        /// <summary>Sets fields (or settable properties) by name from a JSON object.</summary>
        static void Apply(object target, JsonElement fields, Ctx ctx)
        {
            var type = target.GetType();
            foreach (var p in fields.EnumerateObject())
            {
                FieldInfo f = null;
                PropertyInfo pi = null;
                for (var t = type; t != null && f == null && pi == null; t = t.BaseType)
                {
                    const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    f = t.GetField(p.Name, bf);
                    // Properties are filled as well, unlike Unity's serializer, which writes only
                    // fields; here a setter runs during loading, with whatever side effects it
                    // has.
                    if (f == null) pi = t.GetProperty(p.Name, bf);
                }
                try
                {
                    if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType, ctx, f.GetValue(target)));
                    else if (pi != null && pi.GetIndexParameters().Length == 0)
                    {
                        var v = Convert(p.Value, pi.PropertyType, ctx, pi.CanRead ? pi.GetValue(target) : null);
                        if (pi.CanWrite) pi.SetValue(target, v);
                    }
                    else Debug.LogWarning("No field '" + p.Name + "' on " + type.Name);
                }
                catch (Exception ex) { Debug.LogError("Field '" + p.Name + "' on " + type.Name + ": " + (ex.InnerException ?? ex).Message); }
            }
        }

        static object Convert(JsonElement j, Type t, Ctx ctx, object existing)
        {
            if (j.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface) return Ref(j, t, ctx);
            if (j.ValueKind == JsonValueKind.String || t == typeof(string))
                return FromString(j.ValueKind == JsonValueKind.String ? j.GetString() : j.GetRawText(), t);
            if (t.IsEnum) return Enum.ToObject(t, j.GetInt64());
            if (t == typeof(bool)) return j.GetBoolean();
            if (t.IsPrimitive) return System.Convert.ChangeType(j.GetDouble(), t, CultureInfo.InvariantCulture);
            if (j.ValueKind == JsonValueKind.Array)
            {
                if (t.IsArray || Serial.IsList(t))
                {
                    var et = Serial.Elem(t);
                    var items = j.EnumerateArray().Select(x => Convert(x, et, ctx, null)).ToList();
                    if (!t.IsArray) { var l = (IList)Serial.New(t); foreach (var x in items) l.Add(x); return l; }
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var fs = j.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                if (t == typeof(Quaternion) && fs.Length == 3) return Quaternion.Euler(fs[0], fs[1], fs[2]);
                var ctor = t.GetConstructor(Enumerable.Repeat(typeof(float), fs.Length).ToArray());
                if (ctor == null) throw new FormatException("no " + t.Name + " from " + fs.Length + " numbers");
                return ctor.Invoke(fs.Cast<object>().ToArray());
            }
            if (j.ValueKind == JsonValueKind.Object)
            {
                var o = existing ?? Serial.New(t);
                if (!t.IsValueType) Serial.FillNulls(o, 0);
                Apply(o, j, ctx);
                return o;
            }
            throw new FormatException("can't read " + j.ValueKind + " as " + t.Name);
        }

        /// <summary>A constant from text: enums by name, numbers invariant, bools.</summary>
        internal static object FromString(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        static bool IsPlaceholder(Type t) =>
            !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t)
            && t != typeof(Object) && !t.IsInterface && !t.IsAbstract;

        static object Ref(JsonElement j, Type t, Ctx ctx)
        {
            if (j.ValueKind == JsonValueKind.Object)
            {
                var o = Placeholder(t, j.TryGetProperty("name", out var n) ? n.GetString() : "", out bool made);
                if (made) Apply(o, j, ctx);
                return o;
            }
            var s = j.GetString();
            if (s.StartsWith("res:")) return Pick(Load(s.Substring(4)), t) ?? Missing(s);
            if (IsPlaceholder(t)) return Placeholder(t, s, out _);
            return Pick(FindPath(ctx.roots, s), t) ?? Missing(s);
        }

        /// <summary>
        /// Unity resolves such a reference to the real asset; here it gets a new object of the
        /// asked type carrying the reference's name, made once per type and name, so every
        /// reference with that pair shares one object, and JSON fields are applied only when it is
        /// first made.
        /// </summary>
        static Object Placeholder(Type t, string nm, out bool made)
        {
            made = !placeholders.TryGetValue((t, nm), out var ph);
            if (made) { ph = (Object)Serial.New(t); ph.nm = nm; placeholders[(t, nm)] = ph; }
            return ph;
        }

        static object Missing(string s) { Debug.LogWarning("Reference not found: " + s); return null; }

        /// <summary>The object itself if it fits the type, else the component of that type on a GameObject.</summary>
        internal static Object Pick(Object a, Type t)
        {
            if (a == null) return null;
            if (t.IsInstanceOfType(a)) return a;
            return a is GameObject g ? g.GetComponent(t) : null;
        }

        internal static GameObject FindPath(List<GameObject> roots, string path)
        {
            var parts = path.Split('/');
            var g = roots.Find(r => r.nm == parts[0]);
            for (int i = 1; g != null && i < parts.Length; i++) g = g.tr.kids.Find(k => k.go.nm == parts[i])?.go;
            return g;
        }

        /// <summary>Full name (nested with '.' or '+') or a short name unique among the game's assemblies.</summary>
        internal static Type FindType(string name)
        {
            if (byFull == null) Index();
            if (byFull.TryGetValue(name, out var t)) return t;
            if (byShort.TryGetValue(name, out var l) && l.Count == 1) return l[0];
            Debug.LogError(l == null ? "Type not found: " + name : "Type name is ambiguous: " + name);
            return null;
        }

        static void Index()
        {
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                var n = Path.GetFileNameWithoutExtension(f);
                if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n.StartsWith("testhost") || n.StartsWith("Newtonsoft") || n.StartsWith("NuGet")) continue;
                try { Assembly.Load(AssemblyName.GetAssemblyName(f)); } catch { }
            }
            byFull = new Dictionary<string, Type>();
            byShort = new Dictionary<string, List<Type>>();
            var ue = typeof(Object).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != ue && !a.GetReferencedAssemblies().Any(r => r.Name == ue.GetName().Name)) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.FullName == null || t.IsGenericTypeDefinition) continue;
                    byFull[t.FullName] = t;
                    byFull[t.FullName.Replace('+', '.')] = t;
                    if (!byShort.TryGetValue(t.Name, out var l)) byShort[t.Name] = l = new List<Type>();
                    l.Add(t);
                }
            }
        }
    }
}
