// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, coroutines, messages): Unity cannot be had here. It keeps the scene as real objects,
// delivers messages by name, clones hierarchies, and EngineLoop runs frames as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public class Object
    {
        string objName = "";
        internal bool destroyed;
        // A component shares its GameObject's name, as in Unity.
        public string name { get { return this is Component c ? c.gameObject.objName : objName; } set { if (this is Component c) c.gameObject.objName = value; else objName = value; } }

        static bool Gone(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Gone(a) ? Gone(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Gone(o); }
        /// <summary>
        /// Only the same reference is equal here, whereas Unity's Equals compares as == does, so in
        /// Unity a destroyed object Equals null.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Returns the bare name, whereas Unity's ToString adds the object's type in parentheses
        /// after the name.
        /// </summary>
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Clone(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, t => { t.position = position; t.rotation = rotation; });
        }

        static Object Clone(Object original, Action<Transform> place)
        {
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = go.CloneTree(null, map);
            copy.name = go.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            place?.Invoke(copy.transform);
            copy.Awaken();
            return original is GameObject ? copy : (Object)map[original];
        }

        // Copies what Unity serialises: public fields of the game's scripts and the engine components' own state,
        // with references into the cloned hierarchy pointed at their copies.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && t.Assembly != typeof(Object).Assembly) continue;
                    if (f.Name == "children" && t == typeof(Transform) || f.Name == "parentT") continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object m)) return m;
            if (v is Array a && !(v is string))
            {
                Array c = (Array)a.Clone();
                if (c.Rank == 1) for (int i = 0; i < c.Length; i++) c.SetValue(Remap(a.GetValue(i), map), i);
                return c;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                IList c = (IList)Activator.CreateInstance(v.GetType());
                foreach (object o in l) c.Add(Remap(o, map));
                return c;
            }
            return v;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (!Gone(obj)) EngineLoop.pendingDestroy.Add((obj, Time.time + t)); }

        /// <summary>
        /// Only components are searched, so asking for typeof(GameObject) gives an empty array in
        /// this stub, whereas Unity returns the active GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineLoop.objects)
                if (go.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(go)) return go;
                    foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
                }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Add(typeof(Transform));
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            if (!value && was) Disable();
            selfActive = value;
            if (value) Awaken();
            if (value && !was) Enable();
        }
        public void SetActiveRecursively(bool value)
        {
            bool was = activeInHierarchy;
            if (!value && was) Disable();
            foreach (Transform t in GetComponentsInChildren<Transform>(true)) t.gameObject.selfActive = value;
            if (value) Awaken();
            if (value && !was) Enable();
        }

        // Awake runs once per component, when its object first stands active in the scene.
        internal void Awaken()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToList())
                if (!c.awoken) { c.awoken = true; EngineLoop.Message(c, "Awake"); }
            foreach (Transform c in transform.children.ToList()) c.gameObject.Awaken();
        }

        // OnEnable, for each component of an object that has come to stand active.
        internal void Enable()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToList()) if (!(c is Behaviour b) || b.enabled) EngineLoop.Message(c, "OnEnable");
            foreach (Transform c in transform.children.ToList()) c.gameObject.Enable();
        }

        // OnDisable, for each component of an object that is about to stop standing active.
        internal void Disable()
        {
            foreach (Component c in components.ToList()) if (!(c is Behaviour b) || b.enabled) EngineLoop.Message(c, "OnDisable");
            foreach (Transform c in transform.children.ToList()) if (c.gameObject.selfActive) c.gameObject.Disable();
        }

        internal Component Add(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.owner = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// Only Awake is sent here, whereas Unity, for a component added to an active object, also
        /// sends OnEnable right after Awake when the component is enabled.
        /// </summary>
        public Component AddComponent(Type t) { Component c = Add(t); if (activeInHierarchy) { c.awoken = true; EngineLoop.Message(c, "Awake"); } return c; }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform c in transform.children) { T t = c.gameObject.GetComponentInChildren<T>(); if (t != null) return t; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                list.AddRange(GetComponents<T>());
                foreach (Transform c in transform.children) list.AddRange(c.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour && !c.destroyed) received |= EngineLoop.Message(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return EngineLoop.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal GameObject CloneTree(Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, selfActive = selfActive };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParentRaw(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component c in components.Skip(1))
                if (!c.destroyed) map[c] = copy.Add(c.GetType());
            foreach (Transform child in transform.children) child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        // Unity-4 shortcuts
        public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub, so setting it sends no OnEnable or OnDisable, whereas
        /// setting Unity's enabled property on an active object sends those messages.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            EngineLoop.Advance(co);
            if (!co.done) EngineLoop.coroutines.Add(co);
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 p = position; Quaternion r = rotation;
                SetParentRaw(value);
                position = p; rotation = r;
                if (value != null) gameObject.Awaken();
            }
        }
        internal void SetParentRaw(Transform value)
        {
            parentT?.children.Remove(this);
            parentT = value;
            value?.children.Add(this);
        }
        public int childCount { get { return children.Count; } }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        internal Vector3 InverseTransformPoint(Vector3 p) { return Inverse(rotation) * (p - position); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 t) { Translate(t, Space.Self); }
        public void Translate(Vector3 t, Space space) { position += space == Space.Self ? TransformDirection(t) : t; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(float x, float y, float z, Space space) { Translate(new Vector3(x, y, z), space); }
        public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Vector3 worldPosition) { if ((worldPosition - position).magnitude > 1e-6f) rotation = Quaternion.LookRotation(worldPosition - position); }
    }
}
