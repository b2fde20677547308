/*
 * Runs scenes headlessly from the command line and prints what happened. It parses the options
 * into locals and exits with 2 on a usage error. It then sets up the engine host and the web
 * login, loads the optional input script and the levels, and steps a fixed number of frames,
 * feeding the script's input before each one. Exit code 1 means a data, JSON or IO failure; on
 * success it prints a summary line and, if asked, the hierarchy.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    // Plays the Unity player's part: loads the levels (scene files in build order), runs frames at a fixed step,
    // feeds scripted input, prints the log (and the final hierarchy).
    public static class Program
    {
        /// <summary>
        /// Printed after the parse error's message whenever the arguments can't be read.
        /// </summary>
        const string Usage = "usage: dotnet run --project player -- [--seed N] [--screen WxH] [--time SECONDS] [--step DT] [--input FILE] [--prefs FILE] [--realtime] [--hierarchy] scene0.json [scene1.json ...]";

        public static int Main(string[] args)
        {
            // With the defaults the run is seed 0 on a 1024x768 screen for 5 s at 1/30 s steps,
            // which is 150 frames.
            int seed = 0, width = 1024, height = 768;
            float time = 5f, step = 1f / 30f;
            string input = null, prefs = null;
            bool hierarchy = false, realtime = false;
            var scenes = new System.Collections.Generic.List<string>();
            try
            {
                // Each option that takes a value reads it with args[++i], so an option given last
                // with no value throws IndexOutOfRangeException, which the catch below turns into
                // the usage message.
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--seed": seed = int.Parse(args[++i]); break;
                        // "--screen 800x600" gives width 800 and height 600; "800" alone has no
                        // wh[1] and ends in the usage message.
                        case "--screen": string[] wh = args[++i].Split('x'); width = int.Parse(wh[0]); height = int.Parse(wh[1]); break;
                        case "--time": time = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--step": step = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--input": input = args[++i]; break;
                        case "--prefs": prefs = args[++i]; break;
                        case "--hierarchy": hierarchy = true; break;
                        case "--realtime": realtime = true; break;
                        // Unknown "--" options are errors; every other argument is a scene file,
                        // and their order sets the level indices.
                        default: if (args[i].StartsWith("--")) throw new FormatException(args[i]); scenes.Add(args[i]); break;
                    }
                }
                if (scenes.Count == 0) throw new FormatException("no scene file");
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // Usage errors exit with 2, which sets them apart from load or run failures (1).
                Console.Error.WriteLine(e.Message + "\n" + Usage);
                return 2;
            }

            // The host is reset, then the login, seed, screen size and prefs path are set, all
            // before any scene loads, so level 0's objects start with these values.
            EngineHost.Reset();
            EditorWebAuthentication.Register();
            UnityEngine.Random.seed = seed;
            Screen.width = width;
            Screen.height = height;
            // Without --prefs, PlayerPrefs keeps its own FilePath.
            if (prefs != null) PlayerPrefs.FilePath = prefs;
            try
            {
                // The script is read before the levels, so a missing input file fails as an
                // IOException (exit 1) before any scene loads.
                InputScript script = input == null ? null : InputScript.Load(input);
                OpenLevels(scenes.ToArray());
                // The frame count is rounded: 5 s at 1/30 gives 150 frames, while 1 s at 0.3 gives
                // 3.33, so 3 frames, and Time.time can differ from --time.
                int frames = (int)Math.Round(time / step);
                for (int i = 0; i < frames; i++)
                {
                    // Input is applied before each step, so the frame that follows sees it.
                    if (script != null) script.BeforeFrame();
                    EngineHost.Step(step);
                    // The sleep truncates to whole milliseconds (1/30 s gives 33 ms) and adds to
                    // the time the step itself took.
                    if (realtime) System.Threading.Thread.Sleep((int)(step * 1000));
                }
                Console.WriteLine("player: " + frames + " frames, " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, level " + Application.loadedLevel + " (" + Application.loadedLevelName + ")");
            }
            catch (Exception e) when (e is InvalidDataException || e is System.Text.Json.JsonException || e is IOException)
            {
                // Only these exception types become exit code 1; any other exception propagates
                // out of Main.
                Console.Error.WriteLine("player: " + e.Message);
                return 1;
            }
            // The hierarchy prints only after a run that succeeded, showing the state after the
            // last frame.
            if (hierarchy)
                foreach (GameObject root in EngineHost.SceneRoots()) Print(root.transform, "");
            return 0;
        }

        // The levels in build order (Application.LoadLevel takes them by index or by file name), Resources beside the
        // first one; level 0 loads.
        public static SceneFile OpenLevels(params string[] scenes)
        {
            // Resources are looked up in the first scene's folder, whichever folders the later
            // scenes are in.
            SceneFile loader = new SceneFile(Path.GetDirectoryName(Path.GetFullPath(scenes[0])));
            EngineHost.ResourceLoader = loader.LoadResource;
            // Level names are file names without extension: "levels/menu.json" becomes "menu".
            EngineHost.LevelNames = scenes.Select(Path.GetFileNameWithoutExtension).ToArray();
            // The loader takes a level index into the scenes array; an index past its end throws.
            EngineHost.LevelLoader = level => loader.Load(scenes[level]);
            // Level 0 loads only after the hooks are in place, so a level change made while it
            // loads can reach the other levels.
            loader.Load(scenes[0]);
            return loader;
        }

        // A label's text (a component's public string field "text", as NGUI's UILabel and ex2D's exSpriteFont): "text".
        static string Text(GameObject go)
        {
            // The first component with a public string field named "text" wins; null entries, as
            // for missing scripts, are skipped.
            foreach (Component c in go.GetComponents<Component>())
            {
                var field = c == null ? null : c.GetType().GetField("text");
                // A label reading Play prints as ` "Play"`; a null text prints as `""`.
                if (field != null && field.FieldType == typeof(string)) return " \"" + field.GetValue(c) + "\"";
            }
            return "";
        }

        // name [inactive] position, rotation (Euler angles), scale, a label's text, looks; children indented.
        static void Print(Transform t, string indent)
        {
            // Position and Euler angles are world values while scale is local; each child is
            // printed two spaces deeper.
            Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " [inactive]") + " " + t.position + " " + t.eulerAngles + " " + t.localScale + Text(t.gameObject) + Looks(t.gameObject));
            foreach (Transform child in t) Print(child, indent + "  ");
        }

        // What a component shows beyond the transform: a camera's size and rect, a UI root's height, a colour, a texture.
        static string Looks(GameObject go)
        {
            string s = "";
            Camera cam = go.GetComponent<Camera>();
            // The size keeps at most three decimals: 5.12345 prints as 5.123.
            if (cam != null) s += " camera " + cam.orthographicSize.ToString("0.###", CultureInfo.InvariantCulture) + " " + cam.rect;
            UIRoot root = go.GetComponent<UIRoot>();
            if (root != null) s += " manualHeight " + root.manualHeight;
            UIWidget widget = go.GetComponent<UIWidget>();
            exSprite sprite = go.GetComponent<exSprite>();
            SmoothMoves.Sprite smSprite = go.GetComponent<SmoothMoves.Sprite>();
            Renderer r = go.GetComponent<Renderer>();
            // Only one colour prints, in this order: the NGUI widget, the ex2D sprite, the
            // SmoothMoves sprite, then the renderer's material.
            if (widget != null) s += " color " + widget.color;
            else if (sprite != null) s += " color " + sprite.color;
            else if (smSprite != null) s += " color " + smSprite.color;
            else if (r != null && r.sharedMaterial != null) s += " color " + r.sharedMaterial.color;
            // A UITexture decides the texture even when its mainTexture is null; the renderer's
            // material is then not consulted.
            Texture texture = go.GetComponent<UITexture>() != null ? go.GetComponent<UITexture>().mainTexture : r != null && r.sharedMaterial != null ? r.sharedMaterial.mainTexture : null;
            if (texture != null) s += " texture " + texture.name;
            return s;
        }
    }
}
