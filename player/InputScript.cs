using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    // Timed input actions, one a line (screen pixels, origin bottom left; '#' starts a comment):
    //   wait SECONDS | move X Y | down X Y | up X Y | click X Y | key KEYCODE | text TEXT
    // Actions run before the next frame, in order, until a wait; click and key hold for one frame.
    public class InputScript
    {
        readonly Queue<string> m_lines;
        readonly List<string[]> m_release = new List<string[]>();
        float m_waitUntil;

        public InputScript(IEnumerable<string> lines)
        {
            m_lines = new Queue<string>(lines.Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0));
        }

        public static InputScript Load(string path) { return new InputScript(File.ReadAllLines(path)); }

        public void BeforeFrame()
        {
            foreach (string[] a in m_release) Apply(a);
            m_release.Clear();
            while (m_lines.Count > 0 && Time.time >= m_waitUntil - 1e-5f)
            {
                string line = m_lines.Dequeue();
                string[] a = line.Split(new[] { ' ' }, 2);
                if (a[0] == "text") { EngineHost.TypeText(a.Length > 1 ? a[1] : ""); continue; }
                a = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (a[0] == "wait") { m_waitUntil = Time.time + Number(a[1]); return; }
                if (a[0] == "click") { m_release.Add(new[] { "up", a[1], a[2] }); Apply(new[] { "down", a[1], a[2] }); return; }
                if (a[0] == "key") { m_release.Add(new[] { "release", a[1] }); Apply(a); return; }
                Apply(a);
            }
        }

        static void Apply(string[] a)
        {
            if (a.Length >= 3) EngineHost.SetMousePosition(Number(a[1]), Number(a[2]));
            switch (a[0])
            {
                case "move": break;
                case "down": EngineHost.SetMouseButton(0, true); break;
                case "up": EngineHost.SetMouseButton(0, false); break;
                case "key": EngineHost.SetKey((KeyCode)SceneFile.ParseEnum(typeof(KeyCode), a[1]), true); break;
                case "release": EngineHost.SetKey((KeyCode)SceneFile.ParseEnum(typeof(KeyCode), a[1]), false); break;
                default: throw new InvalidDataException("unknown input action " + a[0]);
            }
        }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    }
}
