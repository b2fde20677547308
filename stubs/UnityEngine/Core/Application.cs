// Stand-in for UnityEngine (Unity 4 API): Application (levels are loaded by the host), Resources, SystemInfo, LayerMask.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public sealed class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get { return loadedLevel < EngineHost.LevelNames.Length ? EngineHost.LevelNames[loadedLevel] : ""; } }
        // The player stands in for the editor's play mode.
        public static bool isEditor { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }

        // Carried out by the host at the end of the frame.
        public static void LoadLevel(int index) { EngineHost.LoadLevel(index); }
        public static void LoadLevel(string name) { EngineHost.LoadLevel(Array.IndexOf(EngineHost.LevelNames, name)); }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public sealed class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = EngineHost.ResourceLoader == null ? null : EngineHost.ResourceLoader(path, systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }
    }

    public sealed class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in player"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public struct LayerMask
    {
        // The project's layers: Unity's built-in ones and the game's own.
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Gui 2D", "Fader" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
    }
}
