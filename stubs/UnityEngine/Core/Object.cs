// Stand-in for UnityEngine (Unity 4 API): Object, the base of every engine object; destroy, instantiate, find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        string m_name;
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// Gives the short type name, as "Cube (GameObject)", unlike Unity, which gives the full
        /// one, as "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && (object)a == (object)b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // Destroy happens at the end of the frame.
        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T FindObjectOfType<T>() { return (T)(object)FindObjectOfType(typeof(T)); }

        // Active scene objects of the type (components or GameObjects), in creation order.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
            }
            Array result = Array.CreateInstance(type.IsSubclassOf(typeof(Object)) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }
}
