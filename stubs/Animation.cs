// Stand-in for UnityEngine's animation: Animator (current state, time, parameters, animation
// events), AnimatorStateInfo, RuntimeAnimatorController, AnimationClip and AnimationEvent.
// Nothing is drawn; the states are the controller's clips, by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName = "", stringParameter = "";
        public float time, floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        /// <summary>Stand-in only: a placeholder clip of that length in seconds.</summary>
        public AnimationClip(string name, float length, bool loop = false) => (this.name, this.length, isLooping) = (name, length, loop);

        public float length { get; private set; }
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }

        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set
            {
                eventList.Clear();
                Array.ForEach(value ?? new AnimationEvent[0], AddEvent);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            eventList.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public class RuntimeAnimatorController : Object
    {
        private readonly AnimationClip[] clips;

        /// <summary>Stand-in only: a controller whose states are these clips (the first is the default state).</summary>
        public RuntimeAnimatorController(params AnimationClip[] clips) => this.clips = clips ?? new AnimationClip[0];
        public AnimationClip[] animationClips => (AnimationClip[])clips.Clone();
        internal AnimationClip Find(int hash) => clips.FirstOrDefault(c => c != null && Animator.StringToHash(c.name) == hash);

        private readonly Dictionary<int, int> transitions = new Dictionary<int, int>();

        /// <summary>Stand-in only: when the (non-looping) clip of state ends, the animator goes on to next, as an exit transition does.</summary>
        public void SetNext(string state, string next) => transitions[Animator.StringToHash(state)] = Animator.StringToHash(next);

        internal int NextOf(int state) => transitions.TryGetValue(state, out int next) ? next : 0;
    }

    public struct AnimatorStateInfo
    {
        internal int shortHash, fullHash;
        internal float time, clipLength;
        internal bool looping;
        public float normalizedTime => time;
        public int shortNameHash => shortHash;
        public int fullPathHash => fullHash;
        public float length => clipLength;
        public bool loop => looping;
        public bool IsName(string name) => Animator.StringToHash(name) == shortHash || Animator.StringToHash(name) == fullHash;
    }

    // normalizedTime grows by the animator's scaled time over the clip's length (1 s without a clip);
    // an event fires once each time the clip's time passes it. Parameters are kept but drive no transitions.
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private int stateHash;
        private AnimationClip clip;
        private float normalized;
        private bool fresh;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                stateHash = 0;
                EnterDefault();
            }
        }

        // Any stable hash: FNV-1a of the name.
        public static int StringToHash(string name) =>
            unchecked((int)(name ?? "").Aggregate(2166136261, (h, ch) => (h ^ ch) * 16777619));

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>
        /// layer is ignored: this stub keeps a single current state, unlike Unity's Animator, which
        /// keeps one per layer.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateNameHash == stateHash)
                    return;
                normalizedTime = 0f;
            }
            stateHash = stateNameHash;
            // An unknown name still becomes the current state here, with no clip, a 1 s length and
            // no events. Unity's Animator instead warns that the state could not be found.
            clip = m_Controller?.Find(stateNameHash);
            normalized = normalizedTime;
            fresh = true;
            if (Engine.Trace)
                Engine.TraceLog((transform.root != transform ? transform.root.name + "/" : "") + name + " plays " + (clip != null ? clip.name : "#" + stateNameHash));
        }

        /// <summary>
        /// layerIndex is ignored in this stub, whereas Unity's Animator reports the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            shortHash = stateHash, fullHash = clip != null ? StringToHash("Base Layer." + clip.name) : stateHash,
            time = normalized, clipLength = Length, looping = clip != null && clip.isLooping
        };

        /// <summary>
        /// Because no transition consumes a trigger in this stub, it stays set until ResetTrigger.
        /// In Unity, a transition that uses a trigger clears it.
        /// </summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        public void ResetTrigger(int id) => parameters[id] = false;
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => Get(StringToHash(name), false);
        public bool GetBool(int id) => Get(id, false);
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => Get(StringToHash(name), 0f);
        public float GetFloat(int id) => Get(id, 0f);
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => Get(StringToHash(name), 0);
        public int GetInteger(int id) => Get(id, 0);
        private T Get<T>(int id, T fallback) => parameters.TryGetValue(id, out object v) && v is T t ? t : fallback;
        private float Length => clip != null && clip.length > 0f ? clip.length : 1f;

        private void EnterDefault()
        {
            AnimationClip first = m_Controller?.animationClips.FirstOrDefault(c => c != null);
            if (stateHash == 0 && first != null)
                Play(StringToHash(first.name), 0, 0f);
        }

        internal override bool Ticks => true;
        internal override void EnableInternal() => EnterDefault();

        // Unity resets a disabled animator to its default state.
        internal override void DisableInternal() => stateHash = 0;

        internal override void Tick(float deltaTime)
        {
            float from = normalized;
            bool fromIncluded = fresh;
            fresh = false;
            normalized += deltaTime * speed / Length;
            if (clip == null || normalized <= from)
                return;
            AnimationClip played = clip;
            int next = m_Controller.NextOf(stateHash);
            if (next != 0 && !clip.isLooping && normalized >= 1f)
            {
                FireEvents(played, from, fromIncluded, 0);
                if (clip == played && !destroyed)
                    Play(next, 0, 0f);
                return;
            }
            FireEvents(played, from, fromIncluded, clip.isLooping ? (int)Math.Floor(normalized) : 0);
        }

        private void FireEvents(AnimationClip played, float from, bool fromIncluded, int lastLoop)
        {
            for (int k = played.isLooping ? (int)Math.Floor(from) : 0; k <= lastLoop; k++)
            {
                foreach (AnimationEvent ev in played.events)
                {
                    float at = k + ev.time / Length;
                    if ((at > from || (fromIncluded && at == from)) && at <= normalized)
                        Fire(ev, played);
                    if (clip != played || destroyed)
                        return;
                }
            }
        }

        // Each script on the object with a method of that name gets the event's parameter that it takes.
        private void Fire(AnimationEvent ev, AnimationClip played)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Messages.FindReceiver(mb.GetType(), ev.functionName);
                if (m == null)
                    continue;
                received = true;
                Type t = m.GetParameters().FirstOrDefault()?.ParameterType;
                object arg = t == typeof(AnimationEvent) ? ev : t == typeof(string) ? ev.stringParameter : t == typeof(int) ? ev.intParameter :
                    t == typeof(float) ? ev.floatParameter : t != null && t.IsEnum ? Enum.ToObject(t, ev.intParameter) : (object)ev.objectReferenceParameter;
                Messages.Invoke(mb, m, arg);
            }
            if (!received)
                Debug.LogError("AnimationEvent '" + ev.functionName + "' on animation '" + played.name + "' has no receiver! Are you missing a component?");
        }
    }
}
