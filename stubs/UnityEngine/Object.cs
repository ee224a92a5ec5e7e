// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): Unity's lifecycle and "fake null" rules, played by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;
        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { if (obj) EngineHost.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) EngineHost.DestroyNow(obj); }
        /// <summary>
        /// A component passed in is ignored here. Unity applies DontDestroyOnLoad to that
        /// component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { if (obj is GameObject go) go.dontDestroyOnLoad = true; }
        public static void print(object message) { Debug.Log(message); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (typeof(T) == typeof(GameObject) && go.activeInHierarchy) return go as T;
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) return t;
            }
            return null;
        }

        /// <summary>The live components of the given type, those of inactive objects too when asked, in scene order.</summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects())
                if ((includeInactive && !go.isPrefab && !EngineHost.InPrefab(go)) || go.activeInHierarchy)
                    found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, (Transform)null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original, (Transform)null);
            Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return EngineHost.Clone(go, parent) as T;
            if (original is Component c)
            {
                GameObject copy = EngineHost.Clone(c.gameObject, parent);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index] as T;
            }
            T plain = (T)original.MemberwiseClone();
            plain.name = original.name + "(Clone)";
            return plain;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner?.transform; } }
        public override string name { get { return owner?.name; } set { if (owner != null) owner.name = value; } }
        public T GetComponent<T>() { return owner == null ? default(T) : owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        /// <summary>
        /// The message goes only to this one component. Unity's Component.SendMessage calls the
        /// method on every MonoBehaviour of the GameObject.
        /// </summary>
        public void SendMessage(string methodName, object value = null) { EngineHost.SendMessage(this, methodName, value); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy && mb.awakened)
                    EngineHost.Message(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }

    public class Coroutine { internal IEnumerator routine; }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awakened;
        [NonSerialized] internal bool started;
        public MonoBehaviour() { }
        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutine(this, routine); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] internal bool dontDestroyOnLoad;
        private bool active = true;
        private readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            // Every GameObject gets a RectTransform here, where Unity gives a plain Transform to
            // objects that are not UI elements.
            rectTransform = new RectTransform();
            rectTransform.owner = this;
            components.Add(rectTransform);
            EngineHost.Register(this);
        }

        /// <summary>A prefab: kept out of the scene, no lifecycle calls until it is instantiated.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        public Transform transform { get { return rectTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                Transform p = rectTransform.parent;
                return p == null ? !isPrefab : p.gameObject.activeInHierarchy;
            }
        }

        internal void SetActiveSilently(bool value) { active = value; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            EngineHost.ChangeHierarchy(this, () => active = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return rectTransform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb) EngineHost.Wake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in EngineHost.Subtree(this))
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour) EngineHost.SendMessage(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            // Matches exact names only. Unity's GameObject.Find also accepts a hierarchy path
            // separated by '/'.
            foreach (GameObject go in EngineHost.LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
        /// <summary>
        /// World rotation is just the local rotation, and position and lossyScale ignore the
        /// parents' rotations. Unity composes the rotations along the parent chain.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public int childCount { get { return children.Count; } }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentTransform)) return;
            Vector3 world = position;
            EngineHost.ChangeHierarchy(gameObject, () =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
            });
            if (worldPositionStays) position = world;
        }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A root reports index 0, and SetSiblingIndex does nothing on a root. Unity orders root
        /// objects within their scene.
        /// </summary>
        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        /// <summary>
        /// Searches only direct children by exact name. Unity's Transform.Find also follows a path
        /// such as "a/b".
        /// </summary>
        public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        /// <summary>
        /// The translation is added straight to localPosition whatever relativeTo says. Unity moves
        /// along the object's rotated axes for Space.Self and in world space for Space.World.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo) { localPosition += translation; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The rect is derived from sizeDelta and pivot only. Unity also accounts for the anchors,
        /// so sizeDelta matches the rect's size there only when the anchors coincide.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
