/*
 * Keeps one component of type T, within a scene or across loads. Instance calls Touch, which first
 * asks Find for a cached or scene instance and otherwise builds one in Create. Create instantiates
 * the Resources prefab named by SingletonResourcePrefab if it loads, else a new GameObject named
 * after T, and applies DontDestroyOnLoad when PersistentSingleton is set. Awake registers the
 * first instance, destroys the GameObject of any later one, and then calls OnAwake for subclasses.
 */
using System;
using UnityEngine;

/// <summary>
/// The singleton is kept across level loads
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class PersistentSingletonAttribute : Attribute
{
}

/// <summary>
/// The singleton is created from the Resources prefab at the path
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class SingletonResourcePrefabAttribute : Attribute
{
    public string Path;

    public SingletonResourcePrefabAttribute(string path)
    {
        Path = path;
    }
}

/// <summary>
/// The one component of its type: found in the scene or created on first access
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Static per closed type T, so each singleton type has its own cached instance.
    /// </summary>
    private static T m_instance;

    public static T Instance
    {
        get
        {
            Touch();
            return m_instance;
        }
    }

    public static bool Exists
    {
        // Find caches what it finds, so checking Exists also fills the cache.
        get { return Find() != null; }
    }

    /// <summary>
    /// Creates the instance if there is none yet
    /// </summary>
    public static void Touch()
    {
        if (Find() == null)
        {
            m_instance = Create();
        }
    }

    private static T Find()
    {
        if (m_instance == null)
        {
            m_instance = (T)FindObjectOfType(typeof(T));
        }
        return m_instance;
    }

    private static T Create()
    {
        GameObject go = null;
        var prefabAttr = (SingletonResourcePrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(SingletonResourcePrefabAttribute));
        if (prefabAttr != null)
        {
            var prefab = Resources.Load(prefabAttr.Path) as GameObject;
            if (prefab != null)
            {
                go = (GameObject)Instantiate(prefab);
            }
            else
            {
                Debug.LogWarning(Logs.Fmt("Singleton prefab '{0}' of '{1}' not found in resources", prefabAttr.Path, typeof(T)));
            }
        }
        if (go == null)
        {
            go = new GameObject(typeof(T).Name);
        }
        if (IsPersistent())
        {
            DontDestroyOnLoad(go);
        }
        var instance = go.GetComponent<T>();
        // A prefab may already carry T; otherwise the component is added, and Unity runs its Awake
        // at once.
        return instance != null ? instance : go.AddComponent<T>();
    }

    private static bool IsPersistent()
    {
        return Attribute.IsDefined(typeof(T), typeof(PersistentSingletonAttribute));
    }

    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            // Destroys the whole GameObject, not just this component.
            Destroy(gameObject);
            return;
        }
        m_instance = this as T;
        if (IsPersistent())
        {
            DontDestroyOnLoad(gameObject);
        }
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }
}
