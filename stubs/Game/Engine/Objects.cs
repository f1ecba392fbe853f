// Stand-in for the engine's object model (UnityEngine): objects with the engine's "destroyed equals null",
// game objects with components, transforms, scriptable objects, and copying a prefab with its children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum Space { Self }

    public partial class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        internal bool destroyed;
        private string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, true);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            copy.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        // A game object with its children (live or a prefab); any other object field by field.
        internal static Object Copy(Object original, bool live)
        {
            GameObject root = original is Component c ? c.gameObject : original as GameObject;
            if (root == null)
            {
                // Unity's Instantiate of such an object copies its serialized fields into fresh
                // arrays, lists and nested objects, while MemberwiseClone here leaves every
                // reference field shared with the original.
                var clone = (Object)original.MemberwiseClone();
                clone.destroyed = false;
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<Object, Object>();
            var copy = root.CloneTree(null, map);
            copy.name = root.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    Cloner.CopyFields(from, (Component)pair.Value, map);
            }
            StandIn.Engine.AddRoot(copy, live);
            return map[original];
        }

        public static void Destroy(Object o) => Destroy(o, 0f);
        public static void Destroy(Object o, float delay)
        {
            if (o) StandIn.Engine.DestroyLater(o, delay);
        }
        public static void DestroyImmediate(Object o) => StandIn.Engine.DestroyNow(o);
        public static void DontDestroyOnLoad(Object o) => StandIn.Engine.KeepOnLoad(o is Component c ? c.gameObject : o as GameObject);

        public static T[] FindObjectsOfType<T>() where T : Object => StandIn.Engine.LiveObjects().OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool selfActive = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            AttachComponent(new Transform());
            StandIn.Engine.AddRoot(this, true);
            foreach (var t in types) AddComponent(t);
        }
        private GameObject(string name, bool active)
        {
            this.name = name;
            selfActive = active;
        }

        public Transform transform => (Transform)components[0];
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while in Unity, setting a tag that is not defined in the
        /// project throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            StandIn.Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            var c = AttachComponent((Component)Activator.CreateInstance(t, true));
            StandIn.Engine.Added(c);
            return c;
        }
        private Component AttachComponent(Component c)
        {
            c.host = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(x => (x as Object));
        public Component GetComponent(Type t) => components.FirstOrDefault(x => x && t.IsInstanceOfType(x));
        public T[] GetComponents<T>() => components.Where(x => x).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, selfActive) { layer = layer, tag = tag };
            map[this] = copy;
            foreach (var c in components)
            {
                if (!c) continue;
                var cc = copy.AttachComponent((Component)Activator.CreateInstance(c.GetType(), true));
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                map[c] = cc;
            }
            var t = copy.transform;
            t.parentTransform = parent;
            parent?.children.Add(t);
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            foreach (var child in transform.children.ToArray()) child.gameObject.CloneTree(t, map);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject host;
        public GameObject gameObject => host;
        public Transform transform => host?.transform;
        public override string name { get => host ? host.name : base.name; set { if (host) host.name = value; } }
        public T GetComponent<T>() => host.GetComponent<T>();
        public bool TryGetComponent<T>(out T c) => (c = host.GetComponent<T>()) != null;
        public T[] GetComponents<T>() => host.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => host.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                StandIn.Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => isEnabled && host && host.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StandIn.Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform ? parentTransform.root : this;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => parentTransform ? parentTransform.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentTransform ? parentTransform.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }
        public Vector3 lossyScale => parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Scale is taken axis by axis from lossyScale. Unity uses the full local-to-world matrix,
        /// which produces skew under a rotated, non-uniformly scaled parent, and this stub does not
        /// reproduce that skew.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Unscale(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        // v divided by s axis by axis; a zero scale gives 0.
        private static Vector3 Unscale(Vector3 v, Vector3 s) => new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);

        public void SetPositionAndRotation(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }
        /// <summary>
        /// The space argument is ignored, and the turn is always applied in local axes, as Unity
        /// does for Space.Self.
        /// </summary>
        public void Rotate(Vector3 euler, Space space) => localRotation = localRotation * Quaternion.Euler(euler.x, euler.y, euler.z);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasRoot = parentTransform == null;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            StandIn.Engine.Reparented(gameObject, wasRoot);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            localScale = Unscale(scale, p ? p.lossyScale : Vector3.one);
        }

        // This object and its descendants, skipping inactive branches unless asked.
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return gameObject;
            foreach (var c in children.ToArray())
                foreach (var g in c.Walk(includeInactive))
                    yield return g;
        }
    }

    // Copies serialized fields (public or [SerializeField]), pointing references into the tree at the copies.
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        private static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(object) && !engineBases.Contains(x); x = x.BaseType)
                list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(fi => !fi.IsNotSerialized && !fi.IsInitOnly && (fi.IsPublic || fi.IsDefined(typeof(SerializeField), false))));
            return fieldCache[t] = list.ToArray();
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null stays null here, whereas Unity's serializer fills a null field of a plain
                // serializable class with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            var t = v.GetType();
            // System types such as dictionaries are handed over by reference, so the copy shares
            // them, whereas Unity does not serialize a Dictionary field and leaves the copy's own
            // initial value.
            if (t.IsEnum || t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            // A non-serializable class is also shared by reference here, where Unity would not
            // copy the field at all.
            if (!t.IsValueType && !t.IsSerializable) return v;
            var copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
