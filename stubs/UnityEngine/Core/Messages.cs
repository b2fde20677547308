// Stand-in for UnityEngine (Unity 4 API): SendMessage / BroadcastMessage / SendMessageUpwards and the calls of script messages (Awake, Update, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // The script's method of that name (private too) with no or one parameter; null when it has none.
        internal static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            s_methods[key] = found;
            return found;
        }

        // Calls the message on the script if it has it; a returned IEnumerator runs as a coroutine. Exceptions are logged, as in Unity.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                    args = new object[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
                IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        static bool Deliver(GameObject go, string name, object arg)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour && !c.m_destroyed) received |= Call((MonoBehaviour)c, name, arg);
            return received;
        }

        static void Check(bool received, string name, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Send(GameObject go, string name, object arg, SendMessageOptions options)
        {
            Check(Deliver(go, name, arg), name, options);
        }

        internal static void Upwards(GameObject go, string name, object arg, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = go.transform; t != null; t = t.parent) received |= Deliver(t.gameObject, name, arg);
            Check(received, name, options);
        }

        internal static void Broadcast(GameObject go, string name, object arg, SendMessageOptions options)
        {
            List<GameObject> all = new List<GameObject>();
            go.transform.Collect(all);
            bool received = false;
            foreach (GameObject g in all) received |= Deliver(g, name, arg);
            Check(received, name, options);
        }
    }
}
