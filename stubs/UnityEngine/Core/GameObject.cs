// Stand-in for Unity's GameObject: components, activation, tags, layers, look-ups and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal bool isPrefab;
        internal int sceneHandle;
        string tagField = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManagement.SceneManager.CurrentHandle;
            Runtime.Register(this);
            AddComponentInternal(typeof(Transform));
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return transformField; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isPrefab || !activeSelfField) return false;
                var p = transformField.parentField;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public string tag { get { return tagField; } set { tagField = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool CompareTag(string tag) { return tagField == tag; }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(transform.root.gameObject.sceneHandle); } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            var before = Runtime.ActiveStates(this);
            activeSelfField = value;
            Runtime.ApplyActivation(before);
        }
        public void SetActiveRecursively(bool state)
        {
            SetActive(state);
            foreach (Transform c in transform) c.gameObject.SetActiveRecursively(state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            var c = AddComponentInternal(componentType);
            Runtime.ComponentAdded(c);
            return c;
        }

        internal Component AddComponentInternal(Type type, bool require = true)
        {
            if (typeof(Transform).IsAssignableFrom(type) && transformField != null)
            {
                if (type.IsInstanceOfType(transformField)) return transformField;
                var nt = (Transform)Activator.CreateInstance(type, true);
                nt.gameObjectField = this;
                nt.CopyFrom(transformField);
                components[components.IndexOf(transformField)] = nt;
                transformField = nt;
                return nt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            if (c is Transform t) transformField = t;
            components.Add(c);
            SerializedFields.InitDefaults(c);
            if (require) foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return ComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return ComponentsInChildren(type, includeInactive).ToArray(); }

        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in transform.children.ToArray())
                foreach (var c in child.gameObject.ComponentsInChildren(type, includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { return ComponentsInParent(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return ComponentsInParent(type, includeInactive).ToArray(); }
        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentField)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            if (activeInHierarchy) foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) any |= Messages.Send(mb, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transform; t != null; t = t.parentField) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>(false)) Messages.Send(mb, methodName, parameter, true);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in Runtime.AllGameObjects().Where(g => g.transform.parentField == null && g.activeInHierarchy && g.name == parts[0]))
                {
                    var t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Runtime.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return Runtime.AllGameObjects().FirstOrDefault(g => g.tagField == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Runtime.AllGameObjects().Where(g => g.tagField == tag && g.activeInHierarchy).ToArray(); }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else if (type != PrimitiveType.Plane && type != PrimitiveType.Quad) go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
