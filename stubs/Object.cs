// Stand-in for UnityEngine.Object and ScriptableObject: identity, Unity's null for destroyed
// objects, Destroy, Find and Instantiate (a deep copy made as Unity's serializer would), plus the
// stand-in-only Prefabs maker and SerializedFields helper for scene builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// No native object stands behind these objects as it does in Unity. An instance ID is a
    /// managed counter, and being destroyed is a plain flag that the == and bool operators read.
    /// Instantiate copies by reflection, over the fields Unity's serializer would write.
    /// </summary>
    public class Object
    {
        private static int lastId;
        private int instanceId = ++lastId;
        private string objectName = "";
        internal bool destroyed;

        /// <summary>
        /// Reading name after Destroy still gives the old name here, whereas Unity throws
        /// MissingReferenceException for a destroyed object.
        /// </summary>
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;
        public int GetInstanceID() => instanceId;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Life.ScheduleDestroy(obj, t);
        }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so assets are destroyed too, unlike
        /// Unity, which refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Life.DestroyNow(obj, true);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go))
                return;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Life.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type, bool includeInactive = false) => Life.FindObjects(type, includeInactive).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) => Life.FindObjects(type, includeInactive).ToArray();
        private static Object Traced(Object copy)
        {
            // The log line for each copy when Engine.Trace is on is extra to this stub, since
            // Unity's Instantiate writes no log.
            if (Engine.Trace)
                Engine.TraceLog("instantiate " + (copy is Component c ? c.gameObject.name : copy.name));
            return copy;
        }

        public static Object Instantiate(Object original) => Traced(Cloner.Instantiate(original, null, false, null));
        public static Object Instantiate(Object original, Transform parent) => Traced(Cloner.Instantiate(original, parent, false, null));
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Traced(Cloner.Instantiate(original, parent, instantiateInWorldSpace, null));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Traced(Cloner.Instantiate(original, null, true, (position, rotation)));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Traced(Cloner.Instantiate(original, parent, true, (position, rotation)));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // Instantiate of an object that is not a GameObject, component or ScriptableObject.
        internal virtual Object CloneObject()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++lastId;
            copy.name = name + "(Clone)";
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        internal bool awoken;
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.New(type);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            awoken = true;
            Life.Message(this, "Awake");
            Life.Message(this, "OnEnable");
        }
    }

    /// <summary>Stand-in only: makes prefab assets.</summary>
    public static class Prefabs
    {
        // A prefab asset and its children are in no scene: no lifecycle calls, not found by Find or
        // FindObjectOfType, kept by scene loads. Give it children made with Prefabs.Create too (or
        // parent new objects under it before adding their components).
        public static GameObject Create(string name) => new GameObject(name, true);
    }

    /// <summary>Stand-in only: sets and reads fields by name, as Unity's serializer fills them.</summary>
    public static class SerializedFields
    {
        public static void Set(object target, string fieldName, object value)
        {
            FieldInfo f = Find(target, fieldName);
            f.SetValue(target, Convert(value, f.FieldType));
        }

        public static T Get<T>(object target, string fieldName) => (T)Find(target, fieldName).GetValue(target);

        private static FieldInfo Find(object target, string fieldName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(fieldName, flags) ?? t.GetField("<" + fieldName + ">k__BackingField", flags);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(target.GetType().FullName, fieldName);
        }

        // Numbers, enum names and collections are converted to the field's type.
        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (type.IsPrimitive && value is IConvertible)
                return System.Convert.ChangeType(value, type);
            Type element = type.IsArray ? type.GetElementType() : Cloner.ListElement(type);
            if (element == null || !(value is IEnumerable items))
                return value;
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (object item in items)
                list.Add(Convert(item, element));
            if (!type.IsArray)
                return list;
            Array array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
    }

    // Instantiate's copy: fields are copied as Unity serializes them (public or [SerializeField], not
    // static, readonly, const or [NonSerialized]); references into the copied hierarchy are remapped.
    internal static class Cloner
    {
        private sealed class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly stubs = typeof(Object).Assembly;
        private const int MaxDepth = 10;

        internal static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? pose)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(new RefComparer());
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)New(so.GetType());
                copy.name = so.name + "(Clone)";
                CopyFields(so, copy, map, 0);
                copy.Wake();
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
                return original.CloneObject();

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Life.Suspend++;
            try
            {
                root = CopyObject(source, null, map, pairs);
                root.name = source.name + "(Clone)";
                if (parent == null || worldStays)
                {
                    root.transform.localPosition = source.transform.position;
                    root.transform.localRotation = source.transform.rotation;
                }
                foreach (var p in pairs)
                    CopyFields(p.Key, p.Value, map, 0);
                if (parent != null)
                    root.transform.SetParent(parent, worldStays);
                if (pose.HasValue)
                {
                    root.transform.position = pose.Value.Item1;
                    root.transform.rotation = pose.Value.Item2;
                }
            }
            finally
            {
                Life.Suspend--;
            }
            Life.Refresh(root, true);
            return map[original];
        }

        private static GameObject CopyObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, false) { activeSelfFlag = src.activeSelf, tag = src.tag, layer = src.layer };
            map[src] = dst;
            if (src.transform is RectTransform)
                dst.MakeRectTransform();
            Transform st = src.transform, dt = dst.transform;
            if (parent != null)
                dt.SetParent(parent, false);
            dt.CopyLocalFrom(st);
            foreach (Component c in src.components.ToArray())
            {
                Component copy = c is Transform ? dt : (Component)New(c.GetType());
                if (copy != dt)
                    dst.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children.ToArray())
                CopyObject(child.gameObject, dt, map, pairs);
            return dst;
        }

        internal static FieldInfo[] SerializedFieldsOf(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true)));
                }
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static Type ListElement(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (allowCollection && (t.IsArray || ListElement(t) != null))
                return (!t.IsArray || t.GetArrayRank() == 1) && IsSerializable(t.IsArray ? t.GetElementType() : ListElement(t), false);
            if (t.IsValueType)
                return t.Assembly == stubs || t.IsSerializable;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition)
                return false;
            // Framework classes such as Dictionary carry [Serializable] but Unity does not serialize them.
            return t.IsSerializable && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Uri).Assembly;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFieldsOf(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o)
                return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v?.GetType();
            // A null field of a plain serializable class stays null in the copy here. Unity's
            // serializer does not keep null for such classes and gives the copy a new default
            // instance.
            if (v == null || t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == stubs))
                return v;
            if (depth >= MaxDepth)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (v is IList items && (t.IsArray || ListElement(t) != null))
            {
                IList copy = t.IsArray ? Array.CreateInstance(t.GetElementType(), items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = CopyValue(items[i], map, depth + 1);
                    if (t.IsArray)
                        copy[i] = item;
                    else
                        copy.Add(item);
                }
                return copy;
            }
            bool hasCtor = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            object result = hasCtor ? New(t) : FormatterServices.GetUninitializedObject(t);
            CopyFields(v, result, map, depth + 1);
            return result;
        }

        // Everything reachable through serialized fields (Reset keeps the prefabs that registered assets reach).
        internal static void CollectReferences(object value, HashSet<object> seen)
        {
            if (value is Transform tr)
                value = tr.gameObject;
            if (value == null || value is string || value.GetType().IsPrimitive || (!value.GetType().IsValueType && !seen.Add(value)))
                return;
            if (value is GameObject go)
            {
                foreach (Component c in go.components)
                    CollectReferences(c, seen);
                foreach (Transform child in go.transform.children)
                    CollectReferences(child.gameObject, seen);
            }
            else if (value is IEnumerable items)
            {
                foreach (object item in items)
                    CollectReferences(item, seen);
            }
            else
            {
                if (value is Component comp)
                    CollectReferences(comp.gameObject, seen);
                foreach (FieldInfo f in SerializedFieldsOf(value.GetType()))
                    CollectReferences(f.GetValue(value), seen);
            }
        }
    }
}
