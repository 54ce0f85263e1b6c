// Stand-in for DOTween's entry points (DG.Tweening): DOTween, DOVirtual, the extension methods and the update driver.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Creates tweens and advances them once per frame from a hidden driver object.</summary>
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<Tween> pending = new List<Tween>();
        static bool updating;
        static TweenDriver driver;

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var list in new[] { tweens, pending })
                foreach (var t in list.ToArray())
                    if (t.alive && t.parent == null)
                    {
                        t.Kill(complete);
                        n++;
                    }
            return n;
        }

        public static Sequence Sequence() => Register(new Sequence());

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make<Vector3, VectorOptions>(null, getter, setter, endValue, duration, LerpV3);

        internal static TweenerCore<T, T, TOpts> Make<T, TOpts>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) where TOpts : struct
            => Register(new TweenerCore<T, T, TOpts> { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp });

        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t)
            => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

        /// <summary>New tweens wait for the next frame when created during an update.</summary>
        static T Register<T>(T t) where T : Tween
        {
            if (driver == null)
            {
                // First use, or the host destroyed the driver (engine reset): drop old tweens.
                tweens.Clear();
                pending.Clear();
                updating = false;
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<TweenDriver>();
            }
            (updating ? pending : tweens).Add(t);
            return t;
        }

        internal static void Tick(float dt, float unscaledDt)
        {
            updating = true;
            try
            {
                int count = tweens.Count;
                for (int i = 0; i < count; i++)
                {
                    var t = tweens[i];
                    if (t.alive && t.parent == null)
                        Step(t, t.independentUpdate ? unscaledDt : dt);
                }
            }
            finally
            {
                updating = false;
                tweens.RemoveAll(t => !t.alive || t.parent != null);
                tweens.AddRange(pending);
                pending.Clear();
            }
        }

        static void Step(Tween t, float dt)
        {
            if (t.TargetGone)
            {
                t.alive = false;
                return;
            }
            if (dt <= 0 && t.stepped)
                return; // frozen (timeScale 0): keep the values others may set
            t.stepped = true;
            t.elapsed += dt;
            while (true)
            {
                float d = t.Duration;
                if (t.elapsed < d)
                {
                    t.Goto(t.elapsed);
                    return;
                }
                t.Goto(d);
                if (!t.alive)
                    return;
                t.completedLoops++;
                bool last = t.loops >= 0 && t.completedLoops >= t.loops;
                if (last)
                    t.alive = false;
                Safe(t.onStepComplete);
                if (last)
                {
                    Safe(t.onComplete);
                    return;
                }
                if (!t.alive)
                    return;
                t.elapsed -= d;
                t.Rewind();
                if (d <= 0)
                    return;
            }
        }

        /// <summary>Safe mode: a throwing callback is logged, never propagated.</summary>
        internal static void Safe(TweenCallback cb)
        {
            if (cb == null)
                return;
            try { cb(); }
            catch (Exception e) { LogSafe(e); }
        }

        internal static void LogSafe(Exception e)
            => Debug.LogWarning("DOTween safe mode caught " + e.GetType().Name + ": " + e.Message);
    }

    /// <summary>Hidden persistent object whose Update advances all tweens.</summary>
    internal sealed class TweenDriver : MonoBehaviour
    {
        void Update() => DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
    }

    public static class DOVirtual
    {
        /// <summary>The callback is a step-complete: it fires on every loop, and not on Kill(true).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay);
            s.onStepComplete = callback;
            s.independentUpdate = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.Make<float, FloatOptions>(null, () => value, v => { value = v; onVirtualUpdate?.Invoke(v); }, to, duration, Mathf.Lerp);
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills a tween; with complete it jumps to the end and fires onComplete. No-op on a dead or nested tween.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.alive || t.parent != null)
                return;
            t.alive = false;
            if (complete)
            {
                t.Goto(t.Duration);
                DOTween.Safe(t.onComplete);
            }
        }

        public static bool IsActive(this Tween t) => t != null && t.Active;

        /// <summary>
        /// This stub has no paused state, because every tween runs from creation, so Play returns
        /// the tween unchanged. In DOTween, Play also resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null)
                t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
                t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, s.duration);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, s.lastStart);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.lastStart = s.duration;
            s.duration += interval;
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOTween.Make<Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, DOTween.LerpV3);

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Make<float, FloatOptions>(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.Lerp);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make<Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, DOTween.LerpV3);

        /// <summary>Fast mode: each Euler angle turns the short way round.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Make<Vector3, VectorOptions>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, t) => t >= 1 ? b : DOTween.LerpV3(a, new Vector3(a.x + Delta(a.x, b.x), a.y + Delta(a.y, b.y), a.z + Delta(a.z, b.z)), t));

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }
}
