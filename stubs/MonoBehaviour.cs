// Stand-in for UnityEngine.MonoBehaviour with coroutines and Invoke, and the yield instructions
// (WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, WaitUntil, WaitWhile, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly Messages msgs;
        internal readonly Action dFixedUpdate, dUpdate, dLateUpdate;
        internal bool started, startQueued;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public MonoBehaviour()
        {
            msgs = Messages.For(GetType());
            dFixedUpdate = Messages.Bind(this, msgs.FixedUpdate);
            dUpdate = Messages.Bind(this, msgs.Update);
            dLateUpdate = Messages.Bind(this, msgs.LateUpdate);
        }

        internal override void AwakeInternal() => Life.Call(this, msgs.Awake);

        internal override void EnableInternal()
        {
            Life.QueueStart(this);
            Life.Call(this, msgs.OnEnable);
        }

        internal override void DisableInternal() => Life.Call(this, msgs.OnDisable);
        internal override void DestroyInternal() => Life.Call(this, msgs.OnDestroy);

        internal void RunStart()
        {
            started = true;
            startQueued = false;
            if (msgs.Start == null)
                return;
            try
            {
                if (msgs.Start.Invoke(this, null) is IEnumerator routine)
                    StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine c = coroutines.Find(x => x.routine == routine);
            if (c != null)
                Scheduler.Stop(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                Scheduler.Stop(routine);
        }

        public void StopAllCoroutines() => Scheduler.StopAll(this);
        public void Invoke(string methodName, float time) => Scheduler.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Scheduler.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Scheduler.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName);
        public bool IsInvoking() => Scheduler.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Scheduler.IsInvoking(this, methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine parent, child;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done, starting;
        internal Scheduler.Wait wait;
        internal object waitObj;
        internal double until;
        internal int waitStep;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
        /// <summary>
        /// OnYield is an internal hook of this stub with no counterpart in Unity's
        /// CustomYieldInstruction. The scheduler calls it when a coroutine yields the instruction.
        /// </summary>
        internal virtual void OnYield() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        internal override void OnYield()
        {
            if (until < 0)
                until = Time.unscaledTimeD + waitTime;
        }

        public override bool keepWaiting
        {
            get
            {
                OnYield();
                bool wait = Time.unscaledTimeD < until;
                if (!wait)
                    until = -1;
                return wait;
            }
        }

        public override void Reset() => until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    // A YieldInstruction that the coroutine runner checks each frame (DOTween's WaitForCompletion).
    internal sealed class ConditionYield : YieldInstruction
    {
        internal readonly Func<bool> keepWaiting;

        internal ConditionYield(Func<bool> keepWaiting)
        {
            this.keepWaiting = keepWaiting;
        }
    }

    // Runs coroutines and Invoke timers for the frame loop.
    internal static class Scheduler
    {
        internal enum Wait { None, Frame, Seconds, Custom, Condition, Async, Coroutine, Child, Fixed, EndOfFrame }

        private sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double due;
            internal float rate;
            internal bool cancelled;
        }

        private static List<Coroutine> frameWaiters = new List<Coroutine>(), fixedWaiters = new List<Coroutine>(), endWaiters = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.go.isLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            owner.coroutines.Add(c);
            c.starting = true;
            Resume(c);
            c.starting = false;
            return c;
        }

        private static void Resume(Coroutine c)
        {
            if (c.done)
                return;
            c.wait = Wait.None;
            c.waitObj = null;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                for (Coroutine x = c; x != null; x = x.parent)
                    End(x);
                return;
            }
            if (c.done)
                return;
            if (more)
                Yielded(c, c.routine.Current);
            else
                Finish(c);
        }

        private static void Yielded(Coroutine c, object current)
        {
            c.waitStep = Engine.StepId;
            switch (current)
            {
                case null:
                    WaitFrame(c, Wait.Frame);
                    break;
                case WaitForSeconds w:
                    c.until = Time.Now + w.seconds;
                    WaitFrame(c, Wait.Seconds);
                    break;
                case WaitForFixedUpdate _:
                    c.wait = Wait.Fixed;
                    fixedWaiters.Add(c);
                    break;
                case WaitForEndOfFrame _:
                    c.wait = Wait.EndOfFrame;
                    endWaiters.Add(c);
                    break;
                case CustomYieldInstruction y:
                    y.OnYield();
                    c.waitObj = y;
                    WaitFrame(c, Wait.Custom);
                    break;
                case ConditionYield y:
                    c.waitObj = y;
                    WaitFrame(c, Wait.Condition);
                    break;
                case AsyncOperation op:
                    c.waitObj = op;
                    WaitFrame(c, Wait.Async);
                    break;
                case Coroutine other:
                    if (other.done)
                        WaitFrame(c, Wait.Frame);
                    else
                    {
                        c.wait = Wait.Coroutine;
                        other.waiters.Add(c);
                    }
                    break;
                case IEnumerator nested:
                    var child = new Coroutine { owner = c.owner, routine = nested, parent = c };
                    c.wait = Wait.Child;
                    c.child = child;
                    c.owner.coroutines.Add(child);
                    child.starting = true;
                    Resume(child);
                    child.starting = false;
                    break;
                default:
                    WaitFrame(c, Wait.Frame);
                    break;
            }
        }

        private static void WaitFrame(Coroutine c, Wait kind)
        {
            c.wait = kind;
            c.waitStep = Engine.StepId;
            frameWaiters.Add(c);
        }

        private static void Finish(Coroutine c)
        {
            End(c);
            Coroutine p = c.parent;
            if (p != null && !p.done && p.child == c)
            {
                p.child = null;
                // A child that ends at once lets its parent go on next frame, so loops cannot spin.
                if (c.starting)
                    WaitFrame(p, Wait.Frame);
                else
                    Resume(p);
            }
        }

        private static void End(Coroutine c)
        {
            if (c.done)
                return;
            c.done = true;
            c.owner.coroutines.Remove(c);
            foreach (Coroutine w in c.waiters.ToArray())
            {
                if (!w.done && w.wait == Wait.Coroutine)
                    Resume(w);
            }
            c.waiters.Clear();
        }

        internal static void Stop(Coroutine c)
        {
            for (Coroutine x = c; x != null; x = x.child)
            {
                if (x.done)
                    continue;
                x.done = true;
                x.owner.coroutines.Remove(x);
                foreach (Coroutine w in x.waiters)
                {
                    if (!w.done && w.wait == Wait.Coroutine)
                        WaitFrame(w, Wait.Frame);
                }
                x.waiters.Clear();
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.coroutines.Count == 0)
                return;
            foreach (Coroutine c in owner.coroutines.ToArray())
                Stop(c);
        }

        internal static void RunFrame()
        {
            List<Coroutine> list = frameWaiters;
            frameWaiters = new List<Coroutine>(list.Count);
            foreach (Coroutine c in list)
            {
                if (c.done)
                    continue;
                bool ready = Engine.StepId > c.waitStep;
                try
                {
                    switch (c.wait)
                    {
                        case Wait.Seconds:
                            ready = ready && Time.timeD >= c.until;
                            break;
                        case Wait.Custom:
                            ready = ready && !((CustomYieldInstruction)c.waitObj).keepWaiting;
                            break;
                        case Wait.Condition:
                            ready = ready && !((ConditionYield)c.waitObj).keepWaiting();
                            break;
                        case Wait.Async:
                            ready = ready && ((AsyncOperation)c.waitObj).isDone;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    for (Coroutine x = c; x != null; x = x.parent)
                        End(x);
                    continue;
                }
                if (ready)
                    Resume(c);
                else
                    frameWaiters.Add(c);
            }
        }

        internal static void RunFixed() => ResumeAll(ref fixedWaiters);
        internal static void RunEndOfFrame() => ResumeAll(ref endWaiters);

        private static void ResumeAll(ref List<Coroutine> waiters)
        {
            List<Coroutine> list = waiters;
            waiters = new List<Coroutine>();
            list.ForEach(Resume);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            MethodInfo m = Messages.Find(owner.GetType(), name, Type.EmptyTypes);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, name = name, method = m, due = Time.Now + time, rate = rate });
        }

        private static IEnumerable<Invocation> Invokes(MonoBehaviour owner, string name) =>
            invokes.Where(inv => !inv.cancelled && inv.owner == owner && (name == null || inv.name == name));

        internal static void CancelInvoke(MonoBehaviour owner, string name) => Invokes(owner, name).ToList().ForEach(inv => inv.cancelled = true);
        internal static bool IsInvoking(MonoBehaviour owner, string name) => Invokes(owner, name).Any();

        internal static void RunInvokes()
        {
            int n = invokes.Count;
            for (int i = 0; i < n; i++)
            {
                Invocation inv = invokes[i];
                if (inv.owner.destroyed)
                    inv.cancelled = true;
                if (inv.cancelled || !inv.owner.go.isLive || Time.timeD < inv.due)
                    continue;
                if (inv.rate > 0f)
                    inv.due += inv.rate;
                else
                    inv.cancelled = true;
                Life.Call(inv.owner, inv.method);
            }
            invokes.RemoveAll(inv => inv.cancelled);
        }

        internal static void Reset()
        {
            frameWaiters.Clear();
            fixedWaiters.Clear();
            endWaiters.Clear();
            invokes.Clear();
        }
    }
}
