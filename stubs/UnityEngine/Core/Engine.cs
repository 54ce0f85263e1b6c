// Stand-in for Unity's player loop: object registry, lifecycle messages, frames, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Inv { public MonoBehaviour owner; public string method; public float at; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<Object> pending = new List<Object>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        internal static int building;
        static double fixedAcc;

        /// <summary>One frame of dt seconds (unscaled).</summary>
        internal static void Frame(float dt)
        {
            Time.frames++;
            Time.udt = dt; Time.ut += dt;
            Time.dt = dt * Time.timeScale; Time.t += Time.dt;
            StartPass();
            fixedAcc += Time.dt;
            // dt is used whole, unlike Unity, which caps Time.deltaTime at Time.maximumDeltaTime
            // and so bounds the fixed steps per frame; here a large dt runs every step it covers,
            // e.g. dt 1 with a fixedDeltaTime of 0.02 gives 50 FixedUpdate passes in one frame.
            while (Time.timeScale > 0 && fixedAcc >= Time.fixedDeltaTime)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Time.ft += Time.fixedDeltaTime;
                Time.inFixed = true;
                try { Phase(FixedUpdate); Physics.Step(); }
                finally { Time.inFixed = false; }
            }
            foreach (var i in invokes.ToArray())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (Time.time < i.at) continue;
                invokes.Remove(i);
                var m = FindMethod(i.owner.GetType(), i.method, null);
                if (m != null) Call(i.owner, m, null); else Debug.LogError("Trying to Invoke method " + i.method + " that does not exist");
            }
            StartPass();
            Phase(Update);
            foreach (var c in coroutines.ToArray()) if (c.frame < Time.frames) c.Step();
            coroutines.RemoveAll(c => c.done);
            Phase(LateUpdate);
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            Flush();
            SceneManagement.SceneManager.EndOfFrame();
            Flush();
        }

        static void Flush()
        {
            while (pending.Count > 0)
            {
                var l = pending.ToArray();
                pending.Clear();
                foreach (var o in l) DestroyNow(o);
            }
        }

        /// <summary>Destroys everything, DontDestroyOnLoad included, and rewinds the clock.</summary>
        internal static void Reset()
        {
            foreach (var g in roots.ToArray()) DestroyNow(g);
            roots.Clear(); version++; coroutines.Clear(); invokes.Clear(); pending.Clear();
            Time.Reset();
            Random.Reset();
            fixedAcc = 0;
        }

        /// <summary>Destroys every root not kept by DontDestroyOnLoad.</summary>
        internal static void Unload()
        {
            foreach (var g in roots.ToArray()) if (!g.ddol) DestroyNow(g);
        }

        internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, FixedUpdate = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;
        static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "LateUpdate", "OnDisable", "OnDestroy" };

        /// <summary>Sends a lifecycle message (found once per type) to a component.</summary>
        internal static object Msg(Component c, int i)
        {
            if (c.msgs == null)
            {
                c.msgs = new MethodInfo[names.Length];
                for (int k = 0; k < names.Length; k++) c.msgs[k] = FindMethod(c.GetType(), names[k], null);
            }
            return c.msgs[i] == null ? null : Call(c, c.msgs[i], null);
        }

        static void StartPass()
        {
            foreach (var c in LiveComponents())
            {
                if (c.started || !c.live) continue;
                c.started = true;
                if (Msg(c, Start) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
        }

        static void Phase(int message)
        {
            foreach (var c in LiveComponents())
                if (c.live && c.started) Msg(c, message);
        }

        /// <summary>Live components in hierarchy order, rebuilt only after the tree or a live state changed.</summary>
        static List<Component> LiveComponents()
        {
            if (liveVersion == version) return live;
            liveVersion = version;
            return live = ActiveObjects().OfType<Component>().Where(c => c.live && !(c is Transform)).ToList();
        }
        static List<Component> live;
        static int liveVersion = -1;
        internal static int version;

        /// <summary>Active scene objects and their components, in hierarchy order.</summary>
        internal static IEnumerable<Object> ActiveObjects()
        {
            var l = new List<Object>();
            foreach (var g in roots.ToArray()) AddActive(g, l);
            return l;
        }
        static void AddActive(GameObject g, List<Object> l)
        {
            if (!g.active || g.destroyed) return;
            l.Add(g);
            l.AddRange(g.components);
            foreach (var k in g.tr.kids) AddActive(k.go, l);
        }

        internal static List<GameObject> Subtree(GameObject g, List<GameObject> l = null)
        {
            l ??= new List<GameObject>();
            l.Add(g);
            foreach (var k in g.tr.kids.ToArray()) Subtree(k.go, l);
            return l;
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void Sync(Component c)
        {
            var g = c.go;
            if (g == null || g.inert || g.dying || c.destroyed) return;
            bool act = g.activeInHierarchy;
            if (act && !c.awoken)
            {
                c.awoken = true;
                Msg(c, Awake);
                if (c.destroyed || g.dying) return;
                act = g.activeInHierarchy;
            }
            bool want = act && c.Enabled;
            if (want == c.live) return;
            c.live = want;
            version++;
            if (!act && c is MonoBehaviour mb) mb.StopAllCoroutines();
            Msg(c, want ? OnEnable : OnDisable);
        }

        internal static void SyncTree(GameObject g)
        {
            if (g.inert) return;
            foreach (var x in Subtree(g))
                foreach (var c in x.components.ToArray()) Sync(c);
        }

        /// <summary>Finds a message method (any visibility, base classes too) taking no argument or one of argType (void: a null reference).</summary>
        internal static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (methods.TryGetValue(key, out var r)) return r;
            for (var t = type; r == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && argType != null && (argType == typeof(void) ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType))) { r = m; break; }
                    if (ps.Length == 0) r ??= m;
                }
            return methods[key] = r;
        }

        /// <summary>Calls a message; an exception is logged as Unity does, not thrown.</summary>
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static object Rethrowing(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        internal static void Destroy(Object o)
        {
            if (o == null) return;
            if (o is GameObject g && g.inert || o is Component c && c.go.inert) { Debug.LogError("Destroying assets is not permitted"); return; }
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'"); return; }
            if (!pending.Contains(o)) pending.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = Subtree(g);
                foreach (var x in all) x.dying = true;
                foreach (var x in all) foreach (var c in x.components.ToArray()) Kill(c);
                foreach (var x in all) x.destroyed = true;
                version++;
                if (g.tr.par != null) g.tr.par.kids.Remove(g.tr);
                roots.Remove(g);
            }
            else if (o is Component c) { Kill(c); c.go.components.Remove(c); }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c.live)
            {
                c.live = false;
                version++;
                Msg(c, OnDisable);
            }
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            if (c.awoken) Msg(c, OnDestroy);
            c.destroyed = true;
        }

        /// <summary>Instantiate: clones the tree, remaps references inside it, then wakes the clone.</summary>
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (!(original is GameObject) && !(original is Component))
            {
                var o = (Object)Serial.New(original.GetType());
                Serial.CopyFields(original, o, map, 0);
                o.nm = original.nm + "(Clone)";
                return o;
            }
            var src = original as GameObject ?? ((Component)original).go;
            var root = CloneTree(src, map);
            root.nm = src.nm + "(Clone)";
            if (parent != null) root.tr.SetParent(parent, false);
            else if (!(root.tr is RectTransform)) { root.tr.lp = src.tr.position; root.tr.lr = src.tr.rotation; }
            if (parent == null || !parent.go.inert) Activate(new List<GameObject> { root });
            return map[original];
        }

        /// <summary>Copies a tree without waking it (inert until Activate).</summary>
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            building++;
            GameObject root;
            try { root = CloneGo(src, null, map); }
            finally { building--; }
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) Serial.CopyFields(c, kv.Value, map, 0);
            return root;
        }

        static GameObject CloneGo(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.nm) { active = s.active, layer = s.layer };
            if (s.tr is RectTransform) d.MakeRect();
            d.tr.CopyLocal(s.tr);
            if (parent != null) { d.tr.par = parent; parent.kids.Add(d.tr); }
            map[s] = d; map[s.tr] = d.tr;
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                d.Attach(k);
                map[c] = k;
            }
            foreach (var k in s.tr.kids) CloneGo(k.go, d.tr, map);
            return d;
        }

        /// <summary>Makes inert trees live: registers roots, then Awake/OnEnable (initializers first, then hierarchy order).</summary>
        internal static void Activate(List<GameObject> trees)
        {
            var all = new List<GameObject>();
            foreach (var t in trees)
            {
                foreach (var x in Subtree(t)) { x.inert = false; all.Add(x); }
                if (t.tr.par == null && !roots.Contains(t)) { roots.Add(t); version++; }
            }
            // Script execution order: the scene initializers (SavePrefs, PlayerInfo) wake before the rest.
            foreach (var x in all) foreach (var c in x.components.ToArray()) if (c.GetType().Name.EndsWith("Initializer")) Sync(c);
            foreach (var x in all) foreach (var c in x.components.ToArray()) Sync(c);
        }
    }
}
