// Stand-in for UnityEngine (Unity 4 API): Component, Behaviour and MonoBehaviour (lifecycle is driven by EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    }

    public partial class Behaviour : Component
    {
        internal bool m_enabled = true;

        // Turning a behaviour on or off calls OnEnable / OnDisable when its object is active (coroutines go on, as in Unity).
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                // Only a MonoBehaviour gets a call here, so switching an AudioSource back on never
                // starts it, unlike Unity, where one with playOnAwake plays again.
                if (mb != null && mb.m_awoken && gameObject.activeInHierarchy) EngineHost.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.Run(new Coroutine(this, routine));
        }
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Messages.Find(GetType(), methodName).Invoke(this, null));
        }

        public void StopAllCoroutines() { EngineHost.StopCoroutines(c => c.m_owner == this); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(c => c.m_owner == this && c.m_routine == routine); }

    }
}
