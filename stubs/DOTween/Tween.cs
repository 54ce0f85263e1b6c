// Stand-in for DOTween's tween types (DG.Tweening): Tween, Tweener, Sequence, TweenerCore.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only Fast exists here, unlike DOTween, which also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    /// <summary>
    /// Both option structs are empty here, whereas DOTween's carry settings such as snapping.
    /// </summary>
    public struct VectorOptions { }
    public struct FloatOptions { }

    /// <summary>Base of all tweens: time, loops, update mode and callbacks.</summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onStepComplete;
        internal UnityEngine.Object target;
        internal Sequence parent;
        internal bool alive = true;
        internal bool independentUpdate;
        internal int loops = 1;
        internal int completedLoops;
        internal float elapsed;
        internal bool childDone;
        internal bool stepped;

        internal abstract float Duration { get; }

        /// <summary>Puts the tween at a position inside one loop (0..Duration).</summary>
        internal abstract void Goto(float position);

        /// <summary>Prepares the next loop.</summary>
        internal virtual void Rewind() { }

        internal bool TargetGone => (object)target != null && target == null;

        internal bool Active => alive && (parent == null || parent.Active);
    }

    public abstract class Tweener : Tween { }

    /// <summary>A timeline of child tweens; children are driven by the sequence's own time.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        readonly List<float> starts = new List<float>();
        internal float duration;
        internal float lastStart;

        internal override float Duration => duration;

        internal void Add(Tween t, float start)
        {
            if (t == null || t.parent != null)
                return;
            t.parent = this;
            children.Add(t);
            starts.Add(start);
            lastStart = start;
            duration = Math.Max(duration, start + t.Duration);
        }

        internal override void Goto(float position)
        {
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                if (c.childDone || position < starts[i])
                    continue;
                float local = position - starts[i];
                if (local < c.Duration)
                {
                    c.Goto(local);
                    continue;
                }
                c.Goto(c.Duration);
                c.childDone = true;
                DOTween.Safe(c.onStepComplete);
                DOTween.Safe(c.onComplete);
            }
        }

        internal override void Rewind()
        {
            foreach (var c in children)
            {
                c.childDone = false;
                c.Rewind();
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Tweens a value from its getter's value at start to an end value, eased OutQuad.</summary>
    public class TweenerCore<T1, T2, TOpts> : Tweener where TOpts : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T2 endValue;
        internal Func<T1, T2, float, T1> lerp;
        internal float duration;
        T1 startValue;
        bool started, broken;

        internal override float Duration => duration;

        internal override void Goto(float position)
        {
            if (broken || TargetGone)
                return;
            try
            {
                if (!started)
                {
                    startValue = getter();
                    started = true;
                }
                float t = duration <= 0 ? 1 : Math.Clamp(position / duration, 0, 1);
                setter(lerp(startValue, endValue, t * (2 - t)));
            }
            catch (Exception e)
            {
                broken = true;
                DOTween.LogSafe(e);
            }
        }
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}
