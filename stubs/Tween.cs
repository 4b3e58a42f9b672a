// Stand-in for DOTween's core (DG.Tweening): DOTween, Tween, Tweener, TweenerCore, Sequence, the
// eases and the option structs. The Engine's frame loop advances the tweens.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Unlike DOTween's Ease, this enum has no Quint, Circ or Flash eases, so the numeric value of
    /// every member after InOutQuart differs from DOTween's.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InExpo, OutExpo, InOutExpo, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum LoopType
    {
        Restart, Yoyo, Incremental
    }

    public enum UpdateType
    {
        Normal, Late, Fixed, Manual
    }

    public enum AxisConstraint
    {
        None = 0, X = 2, Y = 4, Z = 8, W = 16
    }

    public static class DOTween
    {
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Make(TweenPlugins.Float, getter, setter, endValue, duration);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Tweener.Make(TweenPlugins.Vector2, getter, setter, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Tweener.Make(TweenPlugins.Vector3, getter, setter, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Tweener.Make(TweenPlugins.Color, getter, setter, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = Tweener.Make(TweenPlugins.Color, getter, setter, new Color(0f, 0f, 0f, endValue), duration);
            t.plugOptions.alphaOnly = true;
            return t;
        }

        public static TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration,
            float strength = 3f, int vibrato = 10, float randomness = 90f, bool ignoreZAxis = true, bool fadeOut = true) =>
            Shake(getter, setter, duration, new Vector3(strength, strength, ignoreZAxis ? 0f : strength), vibrato, randomness, fadeOut);

        // Offsets whose direction turns about 180 degrees (give or take randomness) each step, shrinking
        // to nothing when fadeOut, visited in equal times and ending back at the start.
        public static TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration,
            Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[count];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < count - 1; i++, angle += 180f + UnityEngine.Random.Range(-randomness, randomness))
            {
                float k = fadeOut ? 1f - (float)i / (count - 1) : 1f, rad = angle * Mathf.Deg2Rad;
                points[i] = new Vector3(Mathf.Cos(rad) * strength.x, Mathf.Sin(rad) * strength.y, UnityEngine.Random.Range(-1f, 1f) * strength.z) * k;
            }
            TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t = Tweener.Make(TweenPlugins.Path, getter, setter, points, duration);
            t.ease = Ease.Linear;
            return t;
        }

        public static Sequence Sequence() => TweenManager.Add(new Sequence());
        public static int Kill(object targetOrId, bool complete = false) => TweenManager.ForEach(targetOrId, t => t.DoKill(complete));
        public static int KillAll(bool complete = false) => TweenManager.ForEach(null, t => t.DoKill(complete));
        public static int Complete(object targetOrId, bool withCallbacks = false) => TweenManager.ForEach(targetOrId, t => t.DoComplete(withCallbacks));
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => TweenManager.Find(targetOrId).Exists(t => !alsoCheckIfIsPlaying || t.playing);
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) => TweenManager.Update(UpdateType.Manual, deltaTime, unscaledDeltaTime);

        // Kills every tween without callbacks and restores the defaults.
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored, and timeScale and the default ease are reset on
            // every call. In DOTween, Clear(false) keeps those settings, and only Clear(true)
            // resets them and destroys DOTween's own GameObject.
            TweenManager.Clear();
            timeScale = 1f;
            defaultEaseType = Ease.OutQuad;
        }
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id, target;
        public TweenCallback onStart, onPlay, onPause, onUpdate, onStepComplete, onComplete, onKill;

        internal UpdateType updateType;
        internal LoopType loopType;
        internal Ease ease = DOTween.defaultEaseType;
        internal bool isIndependentUpdate, isRelative, autoKill = true, active = true, playing = true;
        internal bool startupDone, delayDone, isComplete, quietSequence;
        internal float delay, duration, elapsedDelay, fullPosition, overshoot = 1.70158f;
        internal int loops = 1, completedLoops;
        internal Sequence parent;
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        // Safe mode: a tween whose target is a destroyed Unity object is killed.
        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal abstract void Startup();
        internal abstract void Apply(int loop, float position);
        internal virtual void OnRestart() { }

        internal void Advance(float dt)
        {
            if (!delayDone)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                    return;
                dt = elapsedDelay - delay;
                delayDone = true;
            }
            Goto(fullPosition + dt);
        }

        // Moves to a position on the tween's own timeline (loops included, delay not), firing the callbacks on the way.
        internal void Goto(float to)
        {
            if (!active)
                return;
            if (!startupDone)
            {
                startupDone = delayDone = true;
                Startup();
                Fire(onStart);
                Fire(onPlay);
            }
            to = Math.Max(0f, Math.Min(to, FullDuration));
            if (to < fullPosition)
            {
                // Backwards (a restart, or a sequence going back): no callbacks.
                fullPosition = to;
                isComplete = false;
                completedLoops = duration <= 0f ? 0 : loops < 0 ? (int)(to / duration) : Math.Min((int)(to / duration), Math.Max(loops - 1, 0));
                Apply(completedLoops, duration > 0f ? to - completedLoops * duration : 0f);
                return;
            }
            if (isComplete || !active)
                return;
            fullPosition = to;
            while (active)
            {
                int loop = completedLoops;
                if (duration > 0f && to < (loop + 1) * duration)
                {
                    Apply(loop, to - loop * duration);
                    Fire(onUpdate);
                    return;
                }
                Apply(loop, duration);
                completedLoops++;
                if (duration <= 0f || (loops >= 0 && completedLoops >= loops))
                {
                    completedLoops = Math.Max(loops, 1);
                    Fire(onUpdate);
                    Fire(onStepComplete);
                    isComplete = true;
                    Fire(onComplete);
                    if (autoKill && parent == null)
                        DoKill(false);
                    return;
                }
                Fire(onStepComplete);
            }
        }

        internal void Fire(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void DoKill(bool complete)
        {
            if (active && parent == null && complete)
                DoComplete(false);
            if (active && parent == null)
                Deactivate(true);
        }

        internal virtual void Deactivate(bool callbacks)
        {
            active = playing = false;
            if (callbacks)
                Fire(onKill);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || parent != null || loops < 0 || isComplete)
                return;
            quietSequence = !withCallbacks;
            try
            {
                Goto(FullDuration);
            }
            finally
            {
                quietSequence = false;
            }
        }

        internal void DoPause()
        {
            if (active && playing)
            {
                playing = false;
                Fire(onPause);
            }
        }

        internal void DoPlay()
        {
            if (active && !playing)
            {
                playing = true;
                if (startupDone)
                    Fire(onPlay);
            }
        }

        internal void DoRestart(bool includeDelay)
        {
            if (!active || parent != null)
                return;
            if (startupDone)
                Goto(0f);
            OnRestart();
            fullPosition = completedLoops = 0;
            isComplete = false;
            playing = true;
            if (includeDelay)
                (elapsedDelay, delayDone) = (0f, delay <= 0f);
        }
    }

    public abstract class Tweener : Tween
    {
        internal static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(Plugin<T1, T2, TO> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
            where TO : struct => TweenManager.Add(new TweenerCore<T1, T2, TO>
            {
                plugin = plugin, getter = getter, setter = setter, endValue = endValue, duration = duration, ease = DOTween.defaultEaseType
            });
    }

    // Children and callbacks on the sequence's own timeline; its ease and loops apply to that timeline.
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsert, lastP = -1f;
        private int lastLoop;
        internal Sequence() => ease = Ease.Linear;

        internal void Add(float at, Tween t, bool prepend = false)
        {
            if (t == null || !t.active || t.parent != null || t == this)
            {
                Debug.LogError("DOTween: a null, killed or already nested tween can't be added to a Sequence.");
                return;
            }
            if (prepend)
                Shift(t.delay + t.duration * Math.Max(t.loops, 1));
            t.loops = Math.Max(t.loops, 1);
            (t.parent, t.playing, lastInsert) = (this, true, at);
            items.Insert(prepend ? 0 : items.Count, new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            items.Add(new Item { at = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        internal void Append(Tween t) => Add(duration, t);
        internal void Join(Tween t) => Add(lastInsert, t);

        internal void Shift(float by)
        {
            items.ForEach(i => i.at += by);
            duration += by;
        }

        internal override void Startup() => (lastP, lastLoop) = (-1f, 0);
        internal override void OnRestart() => Startup();

        internal override void Apply(int loop, float position)
        {
            float p = loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - position : position;
            if (duration > 0f)
                p = EaseCurves.Evaluate(ease, p / duration, overshoot) * duration;
            if (loop != lastLoop && loopType != LoopType.Yoyo)
            {
                Backward(0f);
                lastP = -1f;
            }
            lastLoop = loop;
            if (p >= lastP)
                Forward(lastP, p);
            else
                Backward(p);
            lastP = p;
        }

        private void Forward(float from, float to)
        {
            foreach (Item i in items.ToArray())
            {
                if (!active)
                    return;
                if (i.callback != null)
                {
                    if (i.at > from && i.at <= to && !quietSequence)
                        Fire(i.callback);
                    continue;
                }
                float local = to - i.at - i.tween.delay;
                if (local >= 0f && !i.tween.TargetGone && (!i.tween.isComplete || local < i.tween.fullPosition))
                    i.tween.Goto(Math.Min(local, i.tween.FullDuration));
            }
        }

        private void Backward(float to)
        {
            for (int k = items.Count - 1; k >= 0; k--)
            {
                Tween t = items[k].tween;
                if (t != null && t.startupDone && !t.TargetGone)
                    t.Goto(Math.Max(0f, Math.Min(to - items[k].at - t.delay, t.FullDuration)));
            }
        }

        internal override void Deactivate(bool callbacks)
        {
            base.Deactivate(callbacks);
            foreach (Tween t in items.ConvertAll(i => i.tween).FindAll(t => t != null && t.active))
            {
                t.active = false;
                if (callbacks)
                    t.Fire(t.onKill);
            }
        }
    }

    // The tweens that run on their own (not inside a Sequence).
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        // Tweens made during this update start on the next one.
        internal static void Update(UpdateType type, float dt, float unscaledDt)
        {
            int n = tweens.Count;
            for (int i = 0; i < n; i++)
            {
                Tween t = tweens[i];
                // Late tweens are advanced together with the Normal ones in this stub. DOTween
                // advances them in LateUpdate, after the Normal ones.
                UpdateType kind = t.updateType == UpdateType.Late ? UpdateType.Normal : t.updateType;
                if (!t.active || t.parent != null || !t.playing || kind != type)
                    continue;
                if (t.TargetGone)
                {
                    t.Deactivate(true);
                    continue;
                }
                try
                {
                    t.Advance((t.isIndependentUpdate ? unscaledDt : dt) * DOTween.timeScale * t.timeScale);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed after an error in its getter or setter: " + e.GetType().Name + ": " + e.Message);
                    t.Deactivate(true);
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static List<Tween> Find(object targetOrId) =>
            tweens.FindAll(t => t.active && t.parent == null && (targetOrId == null || Equals(t.target, targetOrId) || Equals(t.id, targetOrId)));

        internal static int ForEach(object targetOrId, Action<Tween> action)
        {
            List<Tween> found = Find(targetOrId);
            found.ForEach(action);
            return found.Count;
        }

        internal static void Clear()
        {
            tweens.ForEach(t => t.Deactivate(false));
            tweens.Clear();
        }
    }

    // The standard easing curves over t in [0, 1].
    internal static class EaseCurves
    {
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            const double HalfPi = Math.PI / 2, TwoPi = Math.PI * 2;
            switch (ease)
            {
                case Ease.Unset: return Evaluate(DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType, t, overshoot);
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return (1f - (float)Math.Cos(Math.PI * t)) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Pow(t - 1f, 3) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : Pow(2f * t - 2f, 3) / 2f + 1f;
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(2f * t - 2f, 4) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                        return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : 1f - (float)Math.Pow(2, 10 - 20 * t) / 2f;
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack: return 1f - Evaluate(Ease.InBack, 1f - t, overshoot);
                case Ease.InOutBack:
                    return t < 0.5f ? Evaluate(Ease.InBack, 2f * t, overshoot * 1.525f) / 2f : 0.5f + Evaluate(Ease.OutBack, 2f * t - 1f, overshoot * 1.525f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic:
                {
                    if (t <= 0f || t >= 1f)
                        return t <= 0f ? 0f : 1f;
                    double p = ease == Ease.InOutElastic ? 0.45 : 0.3, a = Math.Max(1f, overshoot), s = p / TwoPi * Math.Asin(1 / a);
                    Func<double, double> wave = u => a * Math.Pow(2, -10 * u) * Math.Sin((u - s) * TwoPi / p);
                    if (ease == Ease.OutElastic)
                        return (float)(wave(t) + 1);
                    if (ease == Ease.InElastic)
                        return (float)-wave(1 - t);
                    return t < 0.5f ? (float)(-wave(1 - 2 * t) / 2) : (float)(wave(2 * t - 1) / 2 + 1);
                }
                default: return t;
            }
        }

        private static float Pow(float x, int n) => (float)Math.Pow(x, n);

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d)
                return n * t * t;
            if (t < 2f / d)
                return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d)
                return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal Plugin<T1, T2, TPlugOptions> plugin;

        internal TweenerCore()
        {
        }

        internal override void Startup() => plugin.Setup(this);

        // Yoyo loops run backwards; Incremental loops add the change once per loop done.
        internal override void Apply(int loop, float position)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1)
                t = 1f - t;
            plugin.Apply(this, EaseCurves.Evaluate(ease, t, overshoot) + (loopType == LoopType.Incremental ? loop : 0));
        }
    }

    // How one kind of value is read at the start and written along the way.
    internal abstract class Plugin<T1, T2, TO> where TO : struct
    {
        internal abstract void Setup(TweenerCore<T1, T2, TO> t);
        internal abstract void Apply(TweenerCore<T1, T2, TO> t, float eased);
    }

    // start + change * eased; write may keep parts of the current value (axis constraint, alpha only).
    internal sealed class LinearPlugin<T, TO> : Plugin<T, T, TO> where TO : struct
    {
        private readonly Func<T, T, T> add, sub;
        private readonly Func<T, float, T> mul;
        private readonly Func<TweenerCore<T, T, TO>, T, T> write;

        internal LinearPlugin(Func<T, T, T> add, Func<T, T, T> sub, Func<T, float, T> mul, Func<TweenerCore<T, T, TO>, T, T> write) =>
            (this.add, this.sub, this.mul, this.write) = (add, sub, mul, write);

        internal override void Setup(TweenerCore<T, T, TO> t)
        {
            t.startValue = t.getter();
            if (t.isRelative)
                t.endValue = add(t.startValue, t.endValue);
            t.changeValue = sub(t.endValue, t.startValue);
        }

        internal override void Apply(TweenerCore<T, T, TO> t, float eased) => t.setter(write(t, add(t.startValue, mul(t.changeValue, eased))));
    }

    // Waypoints given as offsets from the start, visited in equal times.
    internal sealed class PathPlugin : Plugin<Vector3, Vector3[], Vector3ArrayOptions>
    {
        internal override void Setup(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t)
        {
            Vector3 start = t.getter();
            t.startValue = new[] { start };
            t.changeValue = new Vector3[t.endValue.Length + 1];
            t.changeValue[0] = start;
            for (int i = 0; i < t.endValue.Length; i++)
                t.changeValue[i + 1] = start + t.endValue[i];
        }

        internal override void Apply(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t, float eased)
        {
            Vector3[] pts = t.changeValue;
            // The axisConstraint and snapping fields of Vector3ArrayOptions are never read in this
            // stub. DOTween's array plugin honours both.
            float f = Mathf.Clamp01(eased) * (pts.Length - 1);
            int i = Math.Min((int)f, pts.Length - 2);
            t.setter(Vector3.LerpUnclamped(pts[i], pts[i + 1], f - i));
        }
    }

    internal static class TweenPlugins
    {
        internal static readonly LinearPlugin<float, FloatOptions> Float = new LinearPlugin<float, FloatOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, m) => a * m, (t, v) => t.plugOptions.snapping ? Mathf.Round(v) : v);

        internal static readonly LinearPlugin<Vector2, VectorOptions> Vector2 = new LinearPlugin<Vector2, VectorOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, m) => a * m, (t, v) => (UnityEngine.Vector2)Constrain(t.plugOptions, () => t.getter(), v));

        internal static readonly LinearPlugin<Vector3, VectorOptions> Vector3 = new LinearPlugin<Vector3, VectorOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, m) => a * m, (t, v) => Constrain(t.plugOptions, () => t.getter(), v));

        internal static readonly LinearPlugin<Color, ColorOptions> Color = new LinearPlugin<Color, ColorOptions>(
            (a, b) => a + b, (a, b) => a - b, (a, m) => a * m, (t, v) =>
            {
                if (!t.plugOptions.alphaOnly)
                    return v;
                UnityEngine.Color current = t.getter();
                current.a = v.a;
                return current;
            });

        internal static readonly PathPlugin Path = new PathPlugin();

        // With an axis constraint only that axis moves; the others keep their current values.
        private static UnityEngine.Vector3 Constrain(VectorOptions o, Func<UnityEngine.Vector3> current, UnityEngine.Vector3 v)
        {
            if (o.axisConstraint != AxisConstraint.None)
            {
                UnityEngine.Vector3 c = current();
                int axis = o.axisConstraint == AxisConstraint.X ? 0 : o.axisConstraint == AxisConstraint.Y ? 1 : 2;
                c[axis] = v[axis];
                v = c;
            }
            return o.snapping ? new UnityEngine.Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }

    public struct FloatOptions
    {
        public bool snapping;
    }

    public struct VectorOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
    }

    public struct ColorOptions
    {
        public bool alphaOnly;
    }

    public struct Vector3ArrayOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
    }
}
