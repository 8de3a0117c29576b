// Stand-in for Unity's core object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform): plain objects in a tree; EngineHost.cs drives their messages and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed, pendingDestroy;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value ?? ""; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => id;

        internal static bool Alive(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? Alive(b) && ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.name = name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj))
            {
                EngineHost.QueueDestroy(obj, t);
            }
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go))
            {
                // Unity keeps only root objects, or components on them, and warns for any other;
                // this stub instead moves the root of a child object, and so its whole tree, into
                // the kept scene.
                go.transform.root.gameObject.scene = EngineHost.DontDestroyScene;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Blanks.Instantiate(original);
        public static Object Instantiate(Object original) => Blanks.Instantiate(original);

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_active = true, blank, asset;
        internal string scene;

        public GameObject(string name) : this(name, null, false) { }
        internal GameObject(string name, Transform parent, bool blank, bool asset = false)
        {
            this.name = name;
            this.blank = blank;
            this.asset = asset || (parent is not null && parent.go.asset);
            // Every GameObject here gets a RectTransform, where Unity gives a plain Transform to
            // objects made outside UI.
            m_transform = new RectTransform();
            m_transform.go = this;
            components.Add(m_transform);
            if (parent is not null)
            {
                m_transform.m_parent = parent;
                parent.children.Add(m_transform);
            }
            if (!this.asset)
            {
                EngineHost.Register(this);
            }
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (m_transform.m_parent is null || m_transform.m_parent.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active != value)
            {
                m_active = value;
                EngineHost.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType, 0);

        internal Component Find(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public Component GetComponent(Type type)
        {
            Component c = Find(type);
            // Unity returns null for a missing component; on an object flagged blank, this stub
            // returns whatever Blanks.Provide gives for that type.
            return c is null && blank ? Blanks.Provide(this, type) : c;
        }
        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
        public Component GetComponent(string type)
        {
            Type t = Blanks.TypeByName(type);
            return t is null ? null : GetComponent(t);
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.m_transform.children.ToArray())
            {
                Collect(child.go, includeInactive, found);
            }
        }
        public void SendMessage(string methodName) => EngineHost.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => EngineHost.Send(this, methodName, true, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => EngineHost.Send(this, methodName, false, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => EngineHost.Send(this, methodName, true, value, options);
        /// <summary>
        /// Only an exact name match is found; Unity also accepts a hierarchy path with slashes
        /// between parent and child names.
        /// </summary>
        public static GameObject Find(string name) => EngineHost.AllObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineHost.AllObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledState, started;

        public GameObject gameObject => go;
        public Transform transform => go?.m_transform;
        public override string name
        {
            get => go is null ? base.name : go.name;
            set
            {
                if (go is null)
                {
                    base.name = value;
                }
                else
                {
                    go.name = value;
                }
            }
        }
        public string tag { get => go.tag; set => go.tag = value; }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    if (go is not null)
                    {
                        EngineHost.RefreshComponent(this);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, value is not null, value);
            if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)EngineHost.Call(this, m, value);
            return routine is null ? null : EngineHost.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => ReferenceEquals(c.routine, routine));
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => ReferenceEquals(c, routine));
        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.method == methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_euler;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localEulerAngles
        {
            get => m_euler;
            set
            {
                m_euler = value;
                localRotation = Quaternion.Euler(value);
            }
        }
        public Vector3 position
        {
            // World position here is a plain sum of local positions up the parent chain, with none
            // of the parents' rotation or scale that Unity applies.
            get => m_parent is null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent is null ? value : value - m_parent.position;
        }

        public Transform parent => m_parent;
        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// worldPositionStays is dropped; in Unity, true adjusts the local values so that the world
        /// position is kept.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays) => EngineHost.Reparent(this, p);
        public Transform root => m_parent is null ? this : m_parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t is not null; t = t.m_parent)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetSiblingIndex(int index)
        {
            if (m_parent is not null)
            {
                m_parent.children.Remove(this);
                m_parent.children.Insert(Math.Clamp(index, 0, m_parent.children.Count), this);
            }
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// Unity returns null for a missing child; under a blank object, this stub creates each
        /// missing part of the path as a new blank child and refreshes it.
        /// </summary>
        public Transform Find(string n) => Lookup(n, go.blank);
        public Transform FindChild(string n) => Find(n);
        internal Transform Lookup(string path, bool create)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c.go.name == part);
                if (next is null && create && t.go.blank)
                {
                    next = new GameObject(part, t, true).m_transform;
                    Blanks.AddScriptNamed(next.go);
                    EngineHost.Refresh(next.go);
                }
                if (next is null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        /// <summary>
        /// Corners use only this transform's position and local scale, leaving out rotation and the
        /// parents' scale, which Unity includes.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = p + new Vector3(r.xMin * localScale.x, r.yMin * localScale.y, 0f);
            fourCornersArray[1] = p + new Vector3(r.xMin * localScale.x, r.yMax * localScale.y, 0f);
            fourCornersArray[2] = p + new Vector3(r.xMax * localScale.x, r.yMax * localScale.y, 0f);
            fourCornersArray[3] = p + new Vector3(r.xMax * localScale.x, r.yMin * localScale.y, 0f);
        }
    }
}
