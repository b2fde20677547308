// Stand-in for UnityEngine (Unity 4 API): GameObject, with components, activation, tags, layers and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        /// <summary>
        /// Keeps the object's components in attach order, with its Transform attached first by the
        /// constructor, plus its own active flag. activeInHierarchy also requires scene membership,
        /// no destroy and an active parent chain. SetActive, AddComponent and Attach hand
        /// Awake/OnEnable/OnDisable work to EngineHost, lookups skip destroyed components, and
        /// messages go through Messages.
        /// </summary>
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_inScene;      // false for prefabs (Resources) and trees still being built by the loader or Instantiate
        internal bool m_keepOnLoad;   // DontDestroyOnLoad
        Transform m_transform;

        /// <summary>
        /// Any string can be stored as the tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted as the layer in this stub, unlike Unity, which logs an error for a
        /// layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
            m_inScene = !EngineHost.Building;
            if (m_inScene) EngineHost.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_inScene && m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            if (!value && was) EngineHost.Deactivate(this);
            m_activeSelf = value;
            if (value && activeInHierarchy) EngineHost.Activate(this);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) EngineHost.Enable(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component[] GetComponents(Type type) { return Collect(type, false, true); }
        public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(T))); }
        public Component GetComponentInChildren(Type type)
        {
            Component[] all = Collect(type, true, false);
            return all.Length > 0 ? all[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, true, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        // Components of the type on this object, then (depth first) its active children.
        Component[] Collect(Type type, bool children, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            if (includeInactive || m_activeSelf || !children)
                foreach (Component c in m_components)
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
            if (children && (includeInactive || m_activeSelf))
                foreach (Transform child in transform.m_children)
                    found.AddRange(child.gameObject.Collect(type, true, includeInactive));
            return found.ToArray();
        }

        static T[] ToArray<T>(Component[] cs)
        {
            T[] result = new T[cs.Length];
            for (int i = 0; i < cs.Length; i++) result[i] = (T)(object)cs[i];
            return result;
        }

        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, options); }
        public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { Messages.Broadcast(this, methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Broadcast(this, methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Messages.Broadcast(this, methodName, parameter, options); }
        public void SendMessageUpwards(string methodName) { Messages.Upwards(this, methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { Messages.Upwards(this, methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { Messages.Upwards(this, methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Upwards(this, methodName, value, options); }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.activeInHierarchy && (go.name == name || name.Contains("/") && go.transform.Path() == name.TrimStart('/'))) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.activeInHierarchy && go.tag == tag) found.Add(go);
            return found.ToArray();
        }
    }
}
