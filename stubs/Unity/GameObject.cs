// Stand-in for the Unity engine (UnityEngine): Object, GameObject, components, MonoBehaviour and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: game objects holding components, MonoBehaviour coroutines, a
    /// parent-child transform tree with anchor-based RectTransform layout, and Instantiate, which
    /// copies an object tree through Cloner and points references inside it at the copies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>
    /// Only World exists in this stub, while Unity's Space also has Self.
    /// </summary>
    public enum Space { World }

    public class Object
    {
        static int lastId;
        readonly int id = System.Threading.Interlocked.Increment(ref lastId);
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; } = string.Empty;

        public int GetInstanceID() { return id; }

        // Like the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroyed at the end of the frame.
        public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }

        /// <summary>
        /// Has an empty body in this stub, while Unity keeps the target alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go, null);
            var component = (Component)(Object)original;
            var map = new Dictionary<object, object>();
            Cloner.Clone(component.gameObject, map);
            return (T)map[component];
        }

        /// <summary>
        /// The rotation argument is ignored in this stub and only the position is set, while Unity
        /// applies both to the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original);
            var t = clone is GameObject go ? go.transform : ((Component)(Object)clone).transform;
            t.position = position;
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset, building;
        bool active = true;

        // Every object gets a RectTransform (the UI needs nothing more); GetComponent<Transform>() finds it too.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddInternal(new RectTransform());
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        // Active along the parent chain (prefab assets included).
        internal bool activeInTree { get { return active && (transform.parent == null || transform.parent.gameObject.activeInTree); } }

        public bool activeInHierarchy
        {
            get { return active && !building && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        internal void SetActiveSilently(bool value) { active = value; }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            AddInternal(c);
            if (c is MonoBehaviour b)
            {
                Engine.behaviours.Add(b);
                if (activeInHierarchy) Engine.RefreshBehaviour(b);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal void AddInternal(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        // Depth first, this object first; objects inactive in the hierarchy are skipped unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInTree) Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child.gameObject.activeSelf) Collect(child.gameObject, list, includeInactive);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public override string ToString() { return go.name + " (" + GetType().FullName + ")"; }
    }

    public class Behaviour : Component { }

    // Message methods (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by name, as the engine does; see Engine.
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, isOn, started;
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 localPos;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public virtual Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        // Positions add up along the parents (no scale or rotation).
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.Refresh(go);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void Translate(Vector3 translation) { position = position + translation; }
        /// <summary>
        /// relativeTo is ignored in this stub, which keeps no rotation, so world and self space
        /// give the same result.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo) { position = position + translation; }
        /// <summary>
        /// Has an empty body in this stub, so no rotation is stored, while Unity rotates the
        /// transform by the given Euler angles.
        /// </summary>
        public void Rotate(Vector3 eulers) { }
    }

    // A rect placed by anchors within its parent's rect, or by the parent's layout group when it has one (see LayoutGroup).
    // A root object with a Canvas covers the screen, its bottom-left corner at world (0, 0); other roots sit on a zero rect at the origin.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        float z;

        bool isScreen { get { return parentTransform == null && go.GetComponent<Canvas>() != null; } }

        Rect parentRect { get { return parentTransform is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        public Rect rect
        {
            get
            {
                float w, h;
                if (isScreen) { w = Screen.width; h = Screen.height; }
                else
                {
                    Rect p = parentRect;
                    w = p.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                    h = p.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                    var fitter = go.GetComponent<UI.AspectRatioFitter>();
                    if (fitter != null && fitter.aspectRatio > 0)
                    {
                        if (fitter.aspectMode == UI.AspectRatioFitter.AspectMode.WidthControlsHeight) h = w / fitter.aspectRatio;
                        if (fitter.aspectMode == UI.AspectRatioFitter.AspectMode.HeightControlsWidth) w = h * fitter.aspectRatio;
                    }
                }
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        Vector2 anchorPoint
        {
            get
            {
                Rect p = parentRect;
                return new Vector2(p.x + p.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                                   p.y + p.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (isScreen) return new Vector3(Screen.width * pivot.x, Screen.height * pivot.y, z);
                var group = parentTransform == null || !go.activeSelf ? null : parentTransform.go.GetComponent<UI.HorizontalOrVerticalLayoutGroup>();
                if (group != null) return group.Place(this, z);
                return new Vector3(anchorPoint.x + anchoredPosition.x, anchorPoint.y + anchoredPosition.y, z);
            }
            set
            {
                Vector3 now = localPosition;
                anchoredPosition = anchoredPosition + new Vector2(value.x - now.x, value.y - now.y);
                z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 p = position;
            Rect r = rect;
            corners[0] = new Vector3(p.x + r.xMin, p.y + r.yMin, p.z);
            corners[1] = new Vector3(p.x + r.xMin, p.y + r.yMax, p.z);
            corners[2] = new Vector3(p.x + r.xMax, p.y + r.yMax, p.z);
            corners[3] = new Vector3(p.x + r.xMax, p.y + r.yMin, p.z);
        }
    }

    // Instantiate: a copy of the object tree. Fields of the copied components that point at objects or components inside the
    // original tree point at their copies; other references are kept. Scripts copy only their serialized fields (public or
    // [SerializeField]); the engine's own components copy all their state except [NonSerialized] fields. Listeners added
    // with AddListener are not copied (they are not serialized in the engine either).
    static class Cloner
    {
        internal static GameObject Clone(GameObject original, Dictionary<object, object> map)
        {
            map = map ?? new Dictionary<object, object>();
            var copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            foreach (var pair in map)
                if (pair.Value is GameObject g) g.building = false;
            Engine.Refresh(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name);
            copy.building = true;
            copy.SetActiveSilently(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parentTransform = parent;
            if (parent != null) parent.children.Add(copy.transform);
            for (int i = 1; i < original.components.Count; i++)
            {
                var c = original.components[i];
                if (c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AddInternal(cc);
                if (cc is MonoBehaviour b) Engine.behaviours.Add(b);
                map[c] = cc;
            }
            foreach (var child in original.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Cloner).Assembly;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || (!engineType && !Engine.IsSerialized(f))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case RectOffset r: return new RectOffset(r.left, r.right, r.top, r.bottom);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(CopyValue(item, map));
                    return list;
                default: return value;
            }
        }
    }
}
