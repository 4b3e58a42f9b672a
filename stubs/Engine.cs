// Stand-in for Unity's player loop: the stand-in-only Engine (one frame per Step, Reset, Quit),
// UnityEngine.Time, and the bookkeeping that sends the scripts' lifecycle messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Stand-in only: runs frames in place of Unity's player loop.</summary>
    public static class Engine
    {
        public const float RealStep = 1f / 60;
        internal static int StepId;
        internal static bool InStep;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Stand-in only: prints what the editor would show (clips and sounds played, objects made and destroyed, texts set).</summary>
        public static bool Trace { get; set; }

        internal static void TraceLog(string what)
        {
            if (Trace)
                Debug.Log("trace: " + what);
        }

        /// <summary>One frame of RealStep real seconds, without sleeping.</summary>
        public static void Step()
        {
            if (InStep)
                throw new InvalidOperationException("Engine.Step cannot be called inside a frame.");
            InStep = true;
            StepId++;
            try
            {
                Time.BeginFrame();
                Life.RunStarts();
                while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD)
                {
                    Time.fixedTimeD += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try
                    {
                        Life.RunList(Life.FixedList, 0);
                        Scheduler.RunFixed();
                        TweenManager.Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime);
                    }
                    finally
                    {
                        Time.inFixed = false;
                    }
                }
                Life.RunStarts();
                Life.RunList(Life.UpdateList, 1);
                Scheduler.RunFrame();
                Scheduler.RunInvokes();
                Life.RunTickers();
                Life.RunList(Life.LateList, 2);
                TweenManager.Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
                Scheduler.RunEndOfFrame();
                Life.ProcessDestroys();
                SceneManager.ProcessPending();
                Life.Compact();
            }
            finally
            {
                Time.frameCount++;
                InStep = false;
            }
        }

        /// <summary>
        /// Destroys every object at once: scene objects with OnDisable and OnDestroy, prefab assets
        /// without (but those that the Resources and AssetBundle registries reach), kills all tweens, resets Time, clears pending
        /// work and the active scene, and makes PlayerPrefs read its file again.
        /// </summary>
        public static void Reset()
        {
            Life.Reset();
            Scheduler.Reset();
            DOTween.Clear();
            Time.Reset();
            SceneManager.ResetState();
            PlayerPrefs.Forget();
            Camera.Forget();
            QuitRequested = InStep = false;
        }

        /// <summary>Sends OnApplicationQuit to every script, raises Application.quitting, saves PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Life.AllBehaviours())
                Life.Call(mb, mb.msgs.OnApplicationQuit);
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationPause(paused) to every script.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Life.AllBehaviours())
                Life.Call(mb, mb.msgs.OnApplicationPause, paused);
        }
    }

    public static class Time
    {
        internal static double timeD, fixedTimeD, unscaledTimeD, levelLoadD;
        internal static bool inFixed;
        private static float delta, unscaledDelta, scale = 1f, fixedDelta = 0.02f, maxDelta = 1f / 3f;
        public static float time => (float)Now;
        public static float deltaTime => inFixed ? fixedDelta : delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float unscaledTime => (float)unscaledTimeD;
        /// <summary>
        /// This stub returns the unscaled time, which advances by exactly RealStep per Step; in
        /// Unity it reads the real clock, so it keeps rising within and between frames.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static float fixedTime => (float)fixedTimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadD);
        public static bool inFixedTimeStep => inFixed;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = Math.Max(value, 0.0001f); }
        public static float maximumDeltaTime { get => maxDelta; set => maxDelta = value; }

        public static float timeScale
        {
            get => scale;
            set
            {
                if (value >= 0f)
                    scale = value;
                else
                    Debug.LogError("Time.timeScale is out of range. The value cannot be negative.");
            }
        }

        // Inside a fixed step the time is the fixed time, as in Unity.
        internal static double Now => inFixed ? fixedTimeD : timeD;

        internal static void BeginFrame()
        {
            // Every frame lasts exactly RealStep here, whatever the wall clock did, so
            // unscaledDeltaTime never varies; in Unity it is measured each frame.
            unscaledDelta = Engine.RealStep;
            unscaledTimeD += Engine.RealStep;
            delta = Math.Min(Engine.RealStep, maxDelta) * scale;
            timeD += delta;
        }

        internal static void Reset()
        {
            timeD = fixedTimeD = unscaledTimeD = levelLoadD = 0;
            delta = unscaledDelta = 0f;
            inFixed = false;
            scale = 1f;
            fixedDelta = 0.02f;
            maxDelta = 1f / 3f;
            frameCount = 0;
        }
    }

    // The message methods of one script type, found by name (public or not) as Unity finds them.
    internal sealed class Messages
    {
        internal MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy, OnApplicationQuit, OnApplicationPause;
        private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> receivers = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Messages For(Type type)
        {
            if (!cache.TryGetValue(type, out Messages m))
            {
                cache[type] = m = new Messages
                {
                    Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), OnDisable = Find(type, "OnDisable"), Start = Find(type, "Start"),
                    FixedUpdate = Find(type, "FixedUpdate"), Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"),
                    OnDestroy = Find(type, "OnDestroy"), OnApplicationQuit = Find(type, "OnApplicationQuit"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool))
                };
            }
            return m;
        }

        internal static MethodInfo Find(Type type, string name, params Type[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Declared, null, args, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        // A method of that name taking no argument or one, as SendMessage and animation events call.
        internal static MethodInfo FindReceiver(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (receivers.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                found = t.GetMethods(Declared).FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition);
            return receivers[key] = found;
        }

        internal static Action Bind(object target, MethodInfo m)
        {
            if (m == null)
                return null;
            if (m.ReturnType == typeof(void))
                return (Action)Delegate.CreateDelegate(typeof(Action), target, m);
            return () => m.Invoke(target, null);
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in targets.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
            {
                MethodInfo m = FindReceiver(mb.GetType(), name);
                if (m != null)
                {
                    received = true;
                    Invoke(mb, m, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Invoke(object target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value != null && !pt.IsInstanceOfType(value) && pt.IsPrimitive && value is IConvertible)
                    value = Convert.ChangeType(value, pt);
                args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
            }
            try
            {
                m.Invoke(target, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }

    // Lifecycle bookkeeping: scene roots, the update lists, activation, Start and destruction.
    internal static class Life
    {
        internal static int Suspend;
        internal static readonly List<GameObject> SceneRoots = new List<GameObject>(), AssetRoots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> FixedList = new List<MonoBehaviour>(), UpdateList = new List<MonoBehaviour>(), LateList = new List<MonoBehaviour>();
        internal static readonly List<Component> Tickers = new List<Component>();
        private static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static bool dirty;
        internal static void AddRoot(GameObject go) => (go.isAsset ? AssetRoots : SceneRoots).Add(go);

        internal static void RemoveRoot(GameObject go)
        {
            if (!SceneRoots.Remove(go))
                AssetRoots.Remove(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.dFixedUpdate != null)
                    FixedList.Add(mb);
                if (mb.dUpdate != null)
                    UpdateList.Add(mb);
                if (mb.dLateUpdate != null)
                    LateList.Add(mb);
            }
            if (c.Ticks)
                Tickers.Add(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (Suspend == 0 && c.go.isLive)
                SetLive(c, true);
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                pendingStarts.Add(mb);
            }
        }

        // Brings the object's liveness (in a scene and active in the hierarchy) up to date, sending
        // Awake/OnEnable or OnDisable; deep also wakes what was added to live objects while suspended.
        internal static void Refresh(GameObject go, bool deep = false)
        {
            if (Suspend > 0 || go.destroyed)
                return;
            bool live = !go.isAsset && go.activeInHierarchy, changed = live != go.isLive;
            if (!changed && !deep)
                return;
            go.isLive = live;
            foreach (Component c in changed || live ? go.components.ToArray() : new Component[0])
            {
                if (go.isLive != live || go.destroyed)
                    return;
                if (!c.destroyed)
                    SetLive(c, live);
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                if (child.parentT == go.tr)
                    Refresh(child.go, deep);
            }
        }

        internal static void RefreshAll()
        {
            foreach (GameObject root in SceneRoots.ToArray())
                Refresh(root, true);
        }

        private static void SetLive(Component c, bool live)
        {
            if (live && !c.awoken)
            {
                c.awoken = true;
                c.AwakeInternal();
                if (!c.go.isLive || c.destroyed)
                    return;
            }
            if (live && c.LifeEnabled && !c.onEnabled)
            {
                c.onEnabled = true;
                c.EnableInternal();
            }
            if (!live)
                Disable(c);
        }

        private static void Disable(Component c)
        {
            if (c.onEnabled)
            {
                c.onEnabled = false;
                c.DisableInternal();
            }
            if (c is MonoBehaviour mb)
                Scheduler.StopAll(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.go.isLive || !b.awoken || b.destroyed || b.enabled == b.onEnabled)
                return;
            b.onEnabled = b.enabled;
            if (b.enabled)
                b.EnableInternal();
            else
                b.DisableInternal();
        }

        // Start runs once, before the first Update, when the script is enabled on an active object.
        internal static void RunStarts()
        {
            if (pendingStarts.Count == 0)
                return;
            List<MonoBehaviour> list = pendingStarts;
            pendingStarts = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed || mb.started)
                    continue;
                if (mb.onEnabled)
                    mb.RunStart();
                else
                    pendingStarts.Add(mb);
            }
        }

        internal static void RunList(List<MonoBehaviour> list, int which)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour mb = list[i];
                if (!mb.onEnabled || !mb.started || mb.destroyed)
                    continue;
                try
                {
                    (which == 0 ? mb.dFixedUpdate : which == 1 ? mb.dUpdate : mb.dLateUpdate)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Built-in components that advance with the frame (Animator, AudioSource, ParticleSystem).
        internal static void RunTickers()
        {
            int n = Tickers.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = Tickers[i];
                if (!c.onEnabled || c.destroyed)
                    continue;
                try
                {
                    c.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Compact()
        {
            if (!dirty)
                return;
            dirty = false;
            foreach (List<MonoBehaviour> list in new[] { FixedList, UpdateList, LateList })
                list.RemoveAll(c => c.destroyed);
            Tickers.RemoveAll(c => c.destroyed);
        }

        internal static void Call(object target, MethodInfo m, params object[] args)
        {
            try
            {
                m?.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Message(object target, string name) => Call(target, Messages.Find(target.GetType(), name));

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.IsNull(obj))
                pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + Math.Max(0f, t)));
        }

        internal static void ProcessDestroys()
        {
            List<KeyValuePair<Object, double>> list = pendingDestroys;
            pendingDestroys = new List<KeyValuePair<Object, double>>();
            foreach (var p in list)
            {
                if (p.Value <= Time.timeD)
                    DestroyNow(p.Key, true);
                else
                    pendingDestroys.Add(p);
            }
        }

        internal static void DestroyNow(Object o, bool callbacks)
        {
            if (Object.IsNull(o))
                return;
            dirty = true;
            switch (o)
            {
                case GameObject go:
                    DestroyObject(go, callbacks);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (callbacks)
                    {
                        Disable(c);
                        if (c.awoken)
                            c.DestroyInternal();
                    }
                    c.go.components.Remove(c);
                    c.destroyed = true;
                    break;
                case ScriptableObject so:
                    if (callbacks && so.awoken)
                    {
                        Message(so, "OnDisable");
                        Message(so, "OnDestroy");
                    }
                    so.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        // OnDisable on the whole hierarchy, then OnDestroy on what had Awake, then gone.
        private static void DestroyObject(GameObject go, bool callbacks)
        {
            if (go.destroying)
                return;
            var all = new List<GameObject>();
            Collect(go, all);
            all.ForEach(g => g.destroying = true);
            if (callbacks)
            {
                foreach (GameObject g in all)
                {
                    g.isLive = false;
                    foreach (Component c in g.components.ToArray())
                        Disable(c);
                }
                foreach (Component c in all.SelectMany(g => g.components).ToArray())
                {
                    if (c.awoken)
                        c.DestroyInternal();
                }
            }
            if (go.tr.parentT != null)
                go.tr.parentT.children.Remove(go.tr);
            else
                RemoveRoot(go);
            Engine.TraceLog("destroy " + go.name);
            foreach (GameObject g in all)
            {
                g.isLive = false;
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.onEnabled = false;
                    c.destroyed = true;
                }
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.tr.children)
                Collect(child.go, all);
        }

        // Scene objects (not prefab assets), parents before children.
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            var stack = new Stack<GameObject>(Enumerable.Reverse(SceneRoots));
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (go.destroyed || (!includeInactive && !go.activeSelf))
                    continue;
                yield return go;
                for (int i = go.tr.children.Count - 1; i >= 0; i--)
                    stack.Push(go.tr.children[i].go);
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive) =>
            SceneObjects(includeInactive).SelectMany(g => new Object[] { g }.Concat(g.components)).Where(type.IsInstanceOfType);

        internal static IEnumerable<MonoBehaviour> AllBehaviours() =>
            SceneObjects(true).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(mb => mb.awoken && !mb.destroyed).ToArray();

        internal static void Reset()
        {
            var reached = new HashSet<object>();
            foreach (Object asset in Resources.Registered().Concat(AssetBundle.RegisteredAssets()))
                Cloner.CollectReferences(asset, reached);
            // Scene objects go with OnDisable and OnDestroy, as when the application closes; assets without.
            foreach (GameObject root in SceneRoots.ToArray())
                DestroyNow(root, true);
            foreach (GameObject root in AssetRoots.Where(r => !reached.Contains(r)).ToArray())
                DestroyNow(root, false);
            SceneRoots.Clear();
            pendingStarts.Clear();
            pendingDestroys.Clear();
            Suspend = 0;
            dirty = true;
            Compact();
        }
    }
}
