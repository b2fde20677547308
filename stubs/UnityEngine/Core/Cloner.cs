// Stand-in for UnityEngine (Unity 4 API): Object.Instantiate, a deep copy of a GameObject tree as Unity's serializer makes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Deep-copies a GameObject tree for Object.Instantiate. CopyTree builds the copies and fills a
    /// map from each original object, transform and component to its copy. CopyFields and Copy then
    /// write the serialized fields, pointing references the map holds at the copies and adding
    /// copied [Serializable] class instances to the map so shared ones are copied once. Finally the
    /// root is placed and, unless a build is under way, added to the scene. Called with an object
    /// that is neither a GameObject nor a Component, the one-argument Instantiate returns the
    /// original itself, unlike Unity, which returns a copy.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            Transform t = original is GameObject ? ((GameObject)original).transform : original is Component ? ((Component)original).transform : null;
            return t == null ? original : Instantiate(original, t.position, t.rotation);
        }

        // Copies the tree (components with their serialized fields; references into the tree point at the copies),
        // places the copy's root, then puts it into the scene (Awake/OnEnable). Other objects: a shallow copy.
        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType(), typeof(Object), new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            EngineHost.BeginBuild();
            GameObject root;
            try
            {
                root = CopyTree(source, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        Type type = pair.Key.GetType();
                        bool engine = type.Assembly == typeof(Object).Assembly;
                        CopyFields(pair.Key, pair.Value, type, engine ? typeof(Component) : typeof(MonoBehaviour), map, engine);
                    }
            }
            finally
            {
                EngineHost.EndBuild();
            }
            root.name = source.name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;
            if (!EngineHost.Building) EngineHost.AddToScene(root);
            return map[original] as Object;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour) ((Behaviour)copy).m_enabled = ((Behaviour)c).m_enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                Transform t = CopyTree(child.gameObject, map).transform;
                t.m_parent = go.transform;
                go.transform.m_children.Add(t);
            }
            return go;
        }

        // Copies the fields declared between `type` and `stop`: all but [NonSerialized] ones for engine types, else Unity's
        // serialized ones (public or [SerializeField], not static/readonly/[NonSerialized]); the rest keep their initial values.
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> map, bool all)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !all || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value;
                    if (Copy(f.GetValue(from), f.FieldType, map, all, out value)) f.SetValue(to, value);
                }
        }

        // A copy of a serialized value; false when Unity would not serialize it (the copy keeps its own value).
        static bool Copy(object value, Type type, Dictionary<object, object> map, bool all, out object result)
        {
            result = value;
            if (value == null || value is string || type.IsPrimitive || type.IsEnum) return true;
            if (value is Object)
            {
                object mapped;
                if (map.TryGetValue(value, out mapped)) result = mapped;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsValueType && vt.Assembly == typeof(Object).Assembly) return true;
            bool own = !vt.Assembly.GetName().Name.StartsWith("System") && vt.Assembly != typeof(object).Assembly && !(value is Delegate);
            if (vt.IsArray)
            {
                Array src = (Array)value;
                Type et = vt.GetElementType();
                Array dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e;
                    if (!Copy(src.GetValue(i), et, map, all, out e)) return false;
                    dst.SetValue(e, i);
                }
                result = dst;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                IList dst = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object e;
                    if (!Copy(item, et, map, all, out e)) return false;
                    dst.Add(e);
                }
                result = dst;
                return true;
            }
            if (own && (vt.IsValueType || vt.IsDefined(typeof(SerializableAttribute), false)))
            {
                if (!vt.IsValueType && map.TryGetValue(value, out result)) return true;
                object copy = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
                if (!vt.IsValueType) map[value] = copy;
                CopyFields(value, copy, vt, typeof(object), map, all);
                result = copy;
                return true;
            }
            return all || vt.IsValueType;
        }
    }
}
