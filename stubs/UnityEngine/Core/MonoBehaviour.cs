// Stand-in for Unity's MonoBehaviour with coroutines and Invoke, and the yield instruction types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || destroyed || !go.activeInHierarchy || go.inert)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName, null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)Engine.Call(this, m, null));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
        public void StopAllCoroutines()
        {
            foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true;
        }

        /// <summary>Calls the method after time seconds of scaled time, even while inactive.</summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Inv { owner = this, method = methodName, at = Time.time + time });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    public class YieldInstruction { }

    /// <summary>Scene load progress: climbs to 0.9 over a few frames, then the load happens and isDone is set.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has allowSceneActivation, priority and a completed event;
        /// this one has only isDone and progress, so a load cannot be held back.
        /// </summary>
        internal bool done;
        internal float prog;
        public bool isDone => done;
        public float progress => prog;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal int frame;

        bool Ready() => wait switch
        {
            AsyncOperation a => a.isDone,
            Coroutine c => c.done,
            _ => true,
        };

        /// <summary>Runs the routine up to its next yield that has to wait.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (!Ready()) return;
                wait = null;
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); done = stack.Count == 0; continue; }
                var y = e.Current;
                if (y is IEnumerator n) { stack.Push(n); continue; }
                wait = y;
                frame = Time.frames;
                return;
            }
        }
    }
}
