// Stand-in for the Unity player loop: not a Unity type. The host (player/ or a test) drives frames through it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // One frame (Step): fixed steps (FixedUpdate, FixedStepHooks, WaitForFixedUpdate coroutines), Start of new scripts,
    // Update, coroutines, FrameHooks, LateUpdate, OnGUI (once), WaitForEndOfFrame coroutines, pending Destroy, pending LoadLevel.
    // Other areas of the stand-in hook their work in: `EngineHost.FixedStepHooks += ...` (e.g. trigger checks),
    // `EngineHost.FrameHooks += ...` (e.g. audio and animation time), `EngineHost.ResetHooks += ...` (clear their
    // static state). Hooks stay registered across Reset. The host sets LevelLoader / ResourceLoader after each Reset.
    public static class EngineHost
    {
        public static event Action FixedStepHooks;
        public static event Action FrameHooks;
        public static event Action ResetHooks;

        // Builds level N (objects via BeginBuild/AddToScene); called for Application.LoadLevel at the end of the frame.
        public static Action<int> LevelLoader;
        // Level names in build order, for LoadLevel(name) and loadedLevelName.
        public static string[] LevelNames = new string[0];
        // Serves Resources.Load(path, type): a prefab GameObject (not in the scene) or an asset; null when none.
        public static Func<string, Type, Object> ResourceLoader;
        // Every log line since the last Reset ("Log: ...", "Warning: ...", "Error: ...").
        public static readonly List<string> Log = new List<string>();

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
        static int s_building, s_pendingLevel = -1;
        static float s_fixedTime;

        public static void Reset()
        {
            // The old scene goes as in a level load (OnDisable/OnDestroy run), so no handler of it stays subscribed.
            foreach (GameObject go in SceneObjects())
                if (!go.m_destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (GameObject go in s_objects) MarkDestroyed(go);
            s_objects.Clear();
            s_toStart.Clear();
            s_coroutines.Clear();
            s_toDestroy.Clear();
            s_building = 0;
            s_pendingLevel = -1;
            s_fixedTime = 0;
            Log.Clear();
            LevelLoader = null;
            LevelNames = new string[0];
            ResourceLoader = null;
            Time.Reset();
            Input.Reset();
            Screen.width = 1024;
            Screen.height = 768;
            Application.loadedLevel = 0;
            if (ResetHooks != null) ResetHooks();
        }

        // Objects made between BeginBuild and EndBuild stay out of the scene (no Awake) until AddToScene: prefabs,
        // scene trees whose fields the loader sets first, copies made by Instantiate.
        public static void BeginBuild() { s_building++; }
        public static void EndBuild() { s_building--; }
        internal static bool Building { get { return s_building > 0; } }

        // Puts built trees into the scene, then runs Awake/OnEnable on their active objects.
        public static void AddToScene(params GameObject[] roots)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots) root.transform.Collect(all);
            foreach (GameObject go in all)
                if (!go.m_inScene) { go.m_inScene = true; Register(go); }
            foreach (GameObject root in roots) Activate(root);
        }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        public static GameObject[] SceneRoots() { return s_objects.Where(go => go.transform.parent == null).ToArray(); }
        internal static List<GameObject> SceneObjects() { return new List<GameObject>(s_objects); }

        // Runs `frames` frames of `deltaTime` seconds each.
        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        // Input for the next frame: mouse in screen pixels (origin bottom left), buttons, keys, text into the open keyboard.
        public static void SetMousePosition(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
        public static void SetMouseButton(int button, bool pressed) { Input.SetMouseButton(button, pressed); }
        public static void SetKey(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }
        public static void TypeText(string text)
        {
            if (TouchScreenKeyboard.s_last != null) TouchScreenKeyboard.s_last.text += text;
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            StartPending();
            while (s_fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                s_fixedTime += Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                if (FixedStepHooks != null) FixedStepHooks();
                Resume(1);
                Time.deltaTime = dt;
            }
            StartPending();
            Broadcast("Update");
            Resume(0);
            if (FrameHooks != null) FrameHooks();
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            Resume(2);
            for (int i = 0; i < s_toDestroy.Count; i++)
                if (s_toDestroy[i].Value <= Time.time) { DestroyNow(s_toDestroy[i].Key); s_toDestroy.RemoveAt(i--); }
            if (s_pendingLevel >= 0) LoadPending();
            Input.EndFrame();
        }

        static void StartPending()
        {
            foreach (MonoBehaviour mb in s_toStart.ToArray())
            {
                if (mb.m_destroyed) s_toStart.Remove(mb);
                else if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.m_started && !DestroyIsDue(mb))
                {
                    mb.m_started = true;
                    s_toStart.Remove(mb);
                    Messages.Call(mb, "Start");
                }
            }
        }

        // As in Unity, a script destroyed (now) before its Start never starts.
        static bool DestroyIsDue(MonoBehaviour mb)
        {
            return s_toDestroy.Exists(p => p.Value <= Time.time && ((object)p.Key == mb || (object)p.Key == mb.gameObject));
        }

        // Calls a message on every started, enabled script of the active objects.
        static void Broadcast(string message, object arg = null, bool startedOnly = true)
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && (mb.m_started || !startedOnly) && !mb.m_destroyed && mb.enabled && go.activeInHierarchy) Messages.Call(mb, message, arg);
                }
        }

        internal static void Call(MonoBehaviour mb, string message) { Messages.Call(mb, message); }

        internal static Coroutine Run(Coroutine c)
        {
            s_coroutines.Add(c);
            c.Step();
            if (c.m_done) s_coroutines.Remove(c);
            return c;
        }

        static void Resume(int phase)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
                if (c.Ready(phase)) c.Step();
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // A coroutine that waits on one that just ended goes on at once, as in Unity.
        internal static void Finished(Coroutine done)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
                if (c.m_wait == done && !c.m_done) c.Step();
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_coroutines)
                if (which(c)) c.m_done = true;
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // The object became active in the hierarchy: Awake (first time) then OnEnable on its scripts, then its children.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            Transform[] children = go.transform.m_children.ToArray(); // as before enabling: a child an Awake adds is activated by it
            foreach (Component c in go.m_components.ToArray()) Enable(c);
            foreach (Transform child in children) Activate(child.gameObject);
        }

        internal static void Enable(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null && c is Behaviour && ((Behaviour)c).enabled && !c.m_destroyed && c.gameObject.activeInHierarchy) ((Behaviour)c).EngineEnabled();
            if (mb == null || mb.m_destroyed || !c.gameObject.activeInHierarchy) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                s_toStart.Add(mb);
                Messages.Call(mb, "Awake");
            }
            if (mb.enabled && !mb.m_destroyed && c.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }

        // The object is about to become inactive: OnDisable on its enabled scripts (and children); their coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.m_awoken || mb.m_destroyed) continue;
                if (mb.enabled) Messages.Call(mb, "OnDisable");
                StopCoroutines(k => k.m_owner == mb);
            }
            foreach (Transform child in go.transform) Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj != null) s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                Deactivate(go);
                List<GameObject> all = new List<GameObject>();
                go.transform.Collect(all);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray()) DestroyComponent(c, false);
                if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
                foreach (GameObject g in all) MarkDestroyed(g);
                s_objects.RemoveAll(g => g.m_destroyed);
            }
            else if (comp is Transform) Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
            else if (comp != null) DestroyComponent(comp, true);
            else obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c, bool alone)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_awoken && !mb.m_destroyed)
            {
                if (alone && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable");
                StopCoroutines(k => k.m_owner == mb);
                Messages.Call(mb, "OnDestroy");
            }
            if (alone) { c.gameObject.m_components.Remove(c); c.m_destroyed = true; }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
        }

        internal static void LoadLevel(int index)
        {
            if (index < 0 || index >= LevelNames.Length) Debug.LogError("Level " + index + " couldn't be loaded: it is not in the build.");
            else s_pendingLevel = index;
        }

        // Loads the pending level: every object not marked DontDestroyOnLoad goes, then the host builds the level.
        static void LoadPending()
        {
            int index = s_pendingLevel;
            s_pendingLevel = -1;
            foreach (GameObject go in SceneObjects())
                if (!go.m_destroyed && go.transform.parent == null && !go.m_keepOnLoad) DestroyNow(go);
            Application.loadedLevel = index;
            if (LevelLoader != null) LevelLoader(index);
            Broadcast("OnLevelWasLoaded", index, false);
        }
    }
}
