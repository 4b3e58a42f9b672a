// Stand-in for UnityEngine.GameObject, Component and Behaviour: components on an object in a
// Transform hierarchy, activation, tags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal Transform tr;
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, isAsset, isLive, dontDestroy, destroying;
        private string tagName = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
            Engine.TraceLog("new " + name);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            tr = new Transform();
            Attach(tr);
            Life.AddRoot(this);
            Life.Refresh(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// The layer setter takes any int here, while Unity reports an error for a layer outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        /// <summary>
        /// Any tag string is accepted here, and null or empty becomes "Untagged". Unity throws for
        /// a tag that is not defined in the project, and CompareTag below just gives false for one.
        /// </summary>
        public string tag { get => tagName; set => tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => tagName == tag;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            activeSelfFlag = value;
            Life.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Life.Register(c);
        }

        internal void SetAsset(bool asset)
        {
            if (isAsset == asset)
                return;
            isAsset = asset;
            foreach (Transform child in tr.children)
                child.go.SetAsset(asset);
        }

        // UI objects carry a RectTransform in place of their Transform, as in Unity.
        internal void MakeRectTransform()
        {
            if (tr is RectTransform)
                return;
            Transform old = tr;
            tr = new RectTransform { go = this, parentT = old.parentT };
            tr.CopyLocalFrom(old);
            tr.children.AddRange(old.children);
            foreach (Transform child in tr.children)
                child.parentT = tr;
            if (old.parentT != null)
                old.parentT.children[old.parentT.children.IndexOf(old)] = tr;
            components[components.IndexOf(old)] = tr;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                MakeRectTransform();
                return tr;
            }
            if (componentType == typeof(Transform))
            {
                Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            // DisallowMultipleComponent is not checked in this stub, so a second component of such
            // a type is still added, whereas Unity refuses it and logs an error.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
                }
            }
            var c = (Component)Cloner.New(componentType);
            Attach(c);
            Life.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false) => InParents<T>(includeInactive).FirstOrDefault();

        // Depth first, self first; inactive objects only when asked, as in Unity.
        private IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return Enumerable.Empty<T>();
            return components.OfType<T>().Concat(tr.children.SelectMany(c => c.go.InChildren<T>(includeInactive))).ToArray();
        }

        private IEnumerable<T> InParents<T>(bool includeInactive)
        {
            for (Transform t = tr; t != null; t = t.parentT)
            {
                if (includeInactive || t.go.activeInHierarchy)
                {
                    foreach (T found in t.go.components.OfType<T>().ToArray())
                        yield return found;
                }
            }
        }

        // A name, or a path "A/B/C" matched from the object upwards ("/A/B" starts at a root); active objects only.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Life.SceneObjects(false))
            {
                Transform t = go.tr;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.go.name == parts[i])
                {
                    i--;
                    t = i >= 0 ? t.parentT : t;
                }
                if (i < 0 && (name[0] != '/' || t.parentT == null))
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Messages.Send(new[] { this }, methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Messages.Send(InChildren<Transform>(true).Select(t => t.go), methodName, parameter, options);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnabled;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go != null ? go.name : base.GetName();

        internal override void SetName(string value)
        {
            if (go != null)
                go.name = value;
            else
                base.SetName(value);
        }

        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.SendMessage(methodName, value, options);

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.BroadcastMessage(methodName, parameter, options);

        // Engine hooks; built-in components override them.
        internal virtual bool LifeEnabled => true;
        internal virtual bool Ticks => false;
        internal virtual void AwakeInternal() { }
        internal virtual void EnableInternal() { }
        internal virtual void DisableInternal() { }
        internal virtual void DestroyInternal() { }
        internal virtual void Tick(float deltaTime) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool isActiveAndEnabled => m_Enabled && go != null && go.isLive;
        internal override bool LifeEnabled => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Life.EnabledChanged(this);
            }
        }
    }
}
