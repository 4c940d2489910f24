// Stand-in for the Unity engine: objects, the hierarchy, components and the MonoBehaviour life cycle.
// Art is a blank placeholder: under a placeholder object a Find that finds nothing makes a blank child,
// and a GetComponent that finds nothing adds a blank component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && m_destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
            {
                return go.Copy(null);
            }
            if (original is Component c)
            {
                GameObject copy = c.gameObject.Copy(null);
                int index = c.gameObject.m_components.IndexOf(c);
                return copy.m_components[index];
            }
            // Only objects and components can be copied here; Unity's Instantiate also clones
            // other object types such as ScriptableObject assets, where this stub throws.
            throw new ArgumentException("Cannot instantiate " + original);
        }

        /// <summary>
        /// Takes effect at once, so the object reads as null straight after the call, while Unity
        /// delays the actual destruction until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Component c)
            {
                c.gameObject.RemoveComponent(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        DontSave = 52,
        HideAndDontSave = 61,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>Blank art: lookups under it make what they ask for.</summary>
        internal bool m_placeholder;
        /// <summary>A prefab loaded from Resources: not part of the scene.</summary>
        internal bool m_asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        internal GameObject(string name, bool placeholder, bool asset)
        {
            this.name = name;
            m_placeholder = placeholder;
            m_asset = asset;
            m_components.Add(new Transform { m_gameObject = this });
            if (!asset)
            {
                Scene.Roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed)
                {
                    return false;
                }
                Transform t = transform;
                for (; ; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                    if (t.m_parent == null)
                    {
                        return !t.m_gameObject.m_asset;
                    }
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (activeInHierarchy != wasActive)
            {
                transform.NotifyActive(value);
            }
        }

        /// <summary>
        /// Unity returns null when nothing matches; here a miss makes a new placeholder root named
        /// after the last part of the path, so this call never returns null.
        /// </summary>
        public static GameObject Find(string name)
        {
            GameObject found = Scene.FindInScene(name);
            if (found == null)
            {
                string[] parts = name.Split('/');
                found = new GameObject(parts[parts.Length - 1], true, false);
            }
            return found;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // Unity would return null here; the stub adds only a concrete Component type, so an
            // interface or abstract type asked of a placeholder still gives null.
            if (m_placeholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                Component blank = AddComponent(type);
                blank.OnBlankAdded();
                return blank;
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (T c in GetComponentsInChildren<T>(includeInactive))
            {
                return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            transform.Collect(list, includeInactive);
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Scene.Behaviours.Add(mb);
                if (activeInHierarchy)
                {
                    mb.Wake();
                }
            }
            return c;
        }

        /// <summary>
        /// Sends OnDisable to an enabled behaviour on an active object but never OnDestroy, which
        /// Unity also calls when a component is destroyed.
        /// </summary>
        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && b.m_enabled && activeInHierarchy)
            {
                (b as MonoBehaviour)?.Send("OnDisable");
            }
            c.m_destroyed = true;
            m_components.Remove(c);
            if (c is MonoBehaviour mb)
            {
                Scene.Behaviours.Remove(mb);
            }
        }

        /// <summary>
        /// Marks the whole subtree destroyed and drops its behaviours from the scene without
        /// sending OnDisable or OnDestroy, both of which Unity calls on each destroyed behaviour.
        /// </summary>
        internal void DestroyTree()
        {
            transform.SetParent(null, false);
            Scene.Roots.Remove(this);
            foreach (GameObject go in transform.Descendants(true).Select(t => t.m_gameObject).ToList())
            {
                foreach (Component c in go.m_components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Scene.Behaviours.Remove(mb);
                    }
                    c.m_destroyed = true;
                }
                go.m_destroyed = true;
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name, m_placeholder, false);
            copy.m_activeSelf = m_activeSelf;
            Transform t = copy.transform;
            t.m_localPosition = transform.m_localPosition;
            t.m_localRotation = transform.m_localRotation;
            t.m_localScale = transform.m_localScale;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            foreach (Component c in m_components.Skip(1))
            {
                Component cc = c.CloneFor(copy);
                copy.m_components.Add(cc);
                if (cc is MonoBehaviour mb)
                {
                    mb.m_awake = false;
                    mb.m_started = false;
                    Scene.Behaviours.Add(mb);
                }
            }
            foreach (Transform child in transform.m_children.ToList())
            {
                child.m_gameObject.Copy(t);
            }
            if (parent == null && copy.activeInHierarchy)
            {
                t.NotifyActive(true);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>Runs when the component was made as blank art for a placeholder.</summary>
        protected internal virtual void OnBlankAdded()
        {
        }

        internal virtual Component CloneFor(GameObject owner)
        {
            // A shallow copy: reference fields of the copy still point at the original's objects
            // and components, whereas Unity's Instantiate remaps references inside the copied
            // hierarchy to the new copies.
            Component c = (Component)MemberwiseClone();
            c.m_gameObject = owner;
            return c;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        mb.Wake();
                    }
                    else
                    {
                        mb.Send("OnDisable");
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_awake;
        internal bool m_started;

        internal void Wake()
        {
            if (!m_awake)
            {
                m_awake = true;
                Send("Awake");
            }
            if (m_enabled && !m_destroyed)
            {
                Send("OnEnable");
            }
        }

        internal void Tick()
        {
            if (!m_started)
            {
                m_started = true;
                Send("Start");
            }
            if (isActiveAndEnabled && !m_destroyed)
            {
                Send("Update");
            }
        }

        internal void Send(string message)
        {
            MethodInfo method;
            Type type = GetType();
            if (!s_messages.TryGetValue((type, message), out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                // A message method returning IEnumerator is only called, so its enumerator never
                // runs, while Unity runs such a Start as a coroutine.
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        public void Invoke(string methodName, float time)
        {
            Scene.Delayed.Add((Time.time + time, this, methodName));
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return position + rotation * Vector3.Scale(lossyScale, local);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (world - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (m_parent == newParent)
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 world = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            else
            {
                Scene.Roots.Remove(gameObject);
            }
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.m_children.Add(this);
            }
            else if (!gameObject.m_asset && !gameObject.m_destroyed)
            {
                Scene.Roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                NotifyActive(isActive);
            }
        }

        /// <summary>Finds a child by a path of names. Under placeholder art a missing child is made blank.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = current.m_children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    if (!current.gameObject.m_placeholder)
                    {
                        return null;
                    }
                    // Unity's Transform.Find returns null for a missing child; here each missing
                    // part of the path is made as placeholder art and inherits the asset flag of
                    // the object above it.
                    GameObject blank = new GameObject(part, true, current.gameObject.m_asset);
                    blank.transform.SetParent(current, false);
                    next = blank.transform;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToList().GetEnumerator();
        }

        internal IEnumerable<Transform> Descendants(bool includeSelf)
        {
            if (includeSelf)
            {
                yield return this;
            }
            foreach (Transform child in m_children.ToList())
            {
                foreach (Transform t in child.Descendants(true))
                {
                    yield return t;
                }
            }
        }

        internal void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !gameObject.m_activeSelf)
            {
                return;
            }
            list.AddRange(gameObject.m_components.OfType<T>());
            foreach (Transform child in m_children)
            {
                child.Collect(list, includeInactive);
            }
        }

        internal void NotifyActive(bool active)
        {
            foreach (Component c in gameObject.m_components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    if (active)
                    {
                        mb.Wake();
                    }
                    else if (mb.m_enabled)
                    {
                        mb.Send("OnDisable");
                    }
                }
            }
            foreach (Transform child in m_children.ToList())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.NotifyActive(active);
                }
            }
        }

        internal override Component CloneFor(GameObject owner)
        {
            throw new InvalidOperationException("A transform is copied with its object.");
        }
    }

    /// <summary>The loaded scene: its root objects, its behaviours and pending Invoke calls.</summary>
    public static class Scene
    {
        public static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<(float, MonoBehaviour, string)> Delayed = new List<(float, MonoBehaviour, string)>();

        /// <summary>Runs one frame: every active behaviour's Start (once) and Update, then due Invoke calls.</summary>
        internal static void Tick()
        {
            foreach (MonoBehaviour mb in Behaviours.ToList())
            {
                if (!mb.m_destroyed && mb.isActiveAndEnabled)
                {
                    mb.Tick();
                }
            }
            foreach (var call in Delayed.Where(d => d.Item1 <= Time.time).ToList())
            {
                Delayed.Remove(call);
                if (!call.Item2.m_destroyed)
                {
                    call.Item2.Send(call.Item3);
                }
            }
        }

        /// <summary>An object by name or path of names among the active objects, roots first.</summary>
        public static GameObject FindInScene(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in Roots.ToList())
            {
                if (!root.m_activeSelf)
                {
                    continue;
                }
                foreach (Transform t in root.transform.Descendants(true))
                {
                    if (t.name == parts[parts.Length - 1] && t.gameObject.activeInHierarchy && MatchesUp(t, parts))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        static bool MatchesUp(Transform t, string[] parts)
        {
            for (int i = parts.Length - 2; i >= 0; i--)
            {
                t = t.parent;
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
