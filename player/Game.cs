/*
 * Drives the game headlessly from text commands. Start resets static state and the engine, sets
 * paths, language and reachability, registers scenes and loads level 0. Execute parses one line
 * and dispatches it to methods that fake touches, mouse and keys, click UI, or send scene
 * messages, then advance a set number of frames so the effect shows. Objects are named as Look
 * prints them, with a #n suffix where names repeat, and turned into screen points through canvas
 * rects, GUI elements or a camera projection. Statics snapshots the writable static fields on the
 * first Start and writes copies back on every later one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class GameOptions
    {
        public ProductVersion Version = ProductVersion.Google_Global;
        /// <summary>null for the game's scene list, "legacy" for the example scene.</summary>
        public string Scene;
        /// <summary>
        /// Start creates this directory if it is missing and then makes it the persistent data
        /// path.
        /// </summary>
        public string DataPath = Path.Combine(Path.GetTempPath(), "games-player-data");
        public string ProductsUrl = "http://127.0.0.1:8642";
        /// <summary>The system language; null reads it from LANG.</summary>
        public SystemLanguage? Language;
    }

    /// <summary>
    /// One run of the game: builds level 0, runs frames and carries out the player's commands.
    /// </summary>
    public class Game
    {
        public readonly GameOptions Options;
        /// <summary>
        /// Frames and the command loop in Program both stop once the engine reports a quit request.
        /// </summary>
        public bool Quit { get { return Engine.QuitRequested; } }

        /// <summary>
        /// Private, so only Start can build a Game, and only after the engine has been set up.
        /// </summary>
        Game(GameOptions options) { Options = options; }

        public static Game Start(GameOptions options)
        {
            // Runs before anything else, so each run starts from the snapshot taken on the first
            // call rather than from what an earlier run left behind.
            Statics.Restore();
            Engine.Reset();
            Resources.Root = Path.Combine(RepoRoot(), "src", "Resources");
            Directory.CreateDirectory(options.DataPath);
            Application.persistentDataPath = options.DataPath;
            // Each run starts with the network reachable; the network command can switch it off.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // An explicit language in the options wins over the LANG variable.
            Application.systemLanguage = options.Language ?? LanguageFromEnvironment();
            Game game = new Game(options);
            // Scenes are registered from the options before level 0 is loaded.
            Scenes.Register(options);
            Engine.LoadNow(0);
            return game;
        }

        /// <summary>The checkout the player was built from, where src/Resources lies.</summary>
        public static string RepoRoot()
        {
            // Reads the assembly's RepoRoot metadata; First throws if the attribute is missing.
            return typeof(Game).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
        }

        static SystemLanguage LanguageFromEnvironment()
        {
            // An unset LANG counts as English.
            string lang = (Environment.GetEnvironmentVariable("LANG") ?? "en").ToLowerInvariant();
            // Two-letter codes map to languages; "c" is the C/POSIX locale and maps to English.
            var map = new Dictionary<string, SystemLanguage>
            {
                ["en"] = SystemLanguage.English, ["fr"] = SystemLanguage.French, ["it"] = SystemLanguage.Italian,
                ["de"] = SystemLanguage.German, ["es"] = SystemLanguage.Spanish, ["da"] = SystemLanguage.Danish,
                ["ja"] = SystemLanguage.Japanese, ["ko"] = SystemLanguage.Korean, ["zh"] = SystemLanguage.Chinese,
                ["pt"] = SystemLanguage.Portuguese, ["pl"] = SystemLanguage.Polish, ["ru"] = SystemLanguage.Russian,
                ["tr"] = SystemLanguage.Turkish, ["ar"] = SystemLanguage.Arabic, ["c"] = SystemLanguage.English,
            };
            // The code is the part before the first underscore, dot or hyphen: "fr_FR.UTF-8" gives
            // "fr" (French) and "pt-BR" gives "pt". A code not in the map, such as "sv", gives
            // Unknown.
            string code = lang.Split('_', '.', '-')[0];
            return map.TryGetValue(code, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        }

        // ---- commands ------------------------------------------------------------------------

        public void Execute(string line)
        {
            // Runs of spaces count as one separator because empty entries are dropped.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are comments and do nothing.
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            switch (words[0])
            {
                // A missing argument throws an index error from the words array, which Program
                // prints as a failed line.
                case "wait": Wait(Number(words[1])); break;
                case "look": Print(Look()); break;
                case "tap": Tap(words[1]); break;
                case "drag": Drag(words[1], words[2]); break;
                case "swipe": Swipe(words[1]); break;
                case "click": Click(words[1]); break;
                case "key": Key(words[1]); break;
                // Any word but "on" turns the network off.
                case "network": Network(words[1] == "on"); break;
                // Words from the fourth onwards become the value, joined by single spaces: "send A
                // msg x  y" passes "x y".
                case "send": Send(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
                case "quit": Application.Quit(); break;
                default: throw new ArgumentException("unknown command: " + words[0]);
            }
        }

        /// <summary>
        /// Trailing newlines are trimmed because Look ends every line with one; if no Output
        /// handler is set, nothing is printed.
        /// </summary>
        static void Print(string text) { Engine.Output?.Invoke(text.TrimEnd('\n')); }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same under every locale; bad text throws a
        /// FormatException.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++) Engine.Frame();
        }

        /// <summary>
        /// Seconds are rounded to whole frames: with a frame length of 0.02, "wait 0.5" runs 25
        /// frames.
        /// </summary>
        public void Wait(float seconds) { Frames((int)Math.Round(seconds / Time.FrameLength)); }

        public void Network(bool on)
        {
            Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        }

        public void Key(string name)
        {
            // Names other than "escape" are parsed as KeyCode members, ignoring case; an unknown
            // name throws.
            KeyCode key = name.ToLowerInvariant() == "escape" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
            // The key is down for exactly one frame, so it counts as a single press.
            Input.SetKey(key, true);
            Frames(1);
            Input.SetKey(key, false);
            Frames(2); // the release frame, then one more so that what the key opened has started
        }

        // ---- finding objects -----------------------------------------------------------------

        /// <summary>Active objects by name, numbered name#1, name#2 where several share a name.</summary>
        public static GameObject Find(string target)
        {
            // "Button#2" gives name "Button" and n = 2, so the second active match is returned. A
            // name starting with # or ending in a non-number after # is taken whole. A bare name
            // picks the first match, the same object as name#1. With no match, the result is null.
            string name = target;
            int n = 1;
            int hash = target.LastIndexOf('#');
            if (hash > 0 && int.TryParse(target.Substring(hash + 1), out int k)) { name = target.Substring(0, hash); n = k; }
            return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.name == name).Skip(n - 1).FirstOrDefault();
        }

        public static Vector2 ScreenPoint(string target)
        {
            // "x,y" is read as pixel coordinates when its first part is a number; a non-numeric
            // second part then throws instead of falling back to an object lookup.
            string[] xy = target.Split(',');
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
                return new Vector2(x, Number(xy[1]));
            GameObject go = Find(target);
            if (go == null) throw new ArgumentException("no active object " + target);
            return ScreenPoint(go);
        }

        public static Vector2 ScreenPoint(GameObject go)
        {
            // UI objects under a Canvas use the centre of their screen rectangle.
            if (go.transform is RectTransform rt && go.GetComponentInParent<Canvas>() != null) return rt.ScreenRect.center;
            GUITexture gt = go.GetComponent<GUITexture>();
            if (gt != null)
            {
                Rect r = gt.pixelInset;
                Vector3 p = go.transform.position;
                // The position is a viewport fraction, scaled by the screen size, plus the middle
                // of the pixel inset. Example: x 0.5 on an 800-pixel screen with inset x -50 and
                // width 100 gives 400 - 50 + 50 = 400.
                return new Vector2(p.x * Screen.width + r.x + r.width / 2, p.y * Screen.height + r.y + r.height / 2);
            }
            GUIText text = go.GetComponent<GUIText>();
            // GUIText gives its anchor plus its pixel offset, not the middle of the text.
            if (text != null) return new Vector2(go.transform.position.x * Screen.width + text.pixelOffset.x, go.transform.position.y * Screen.height + text.pixelOffset.y);
            Collider c = go.GetComponent<Collider>();
            // An enabled collider's bounds centre is preferred over the pivot, because the pivot
            // can lie off the visible body.
            Vector3 world = c != null && c.enabled ? c.bounds.center : go.transform.position;
            Camera cam = CameraFor(go);
            // With no camera at all, the point is (0,0).
            return cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(world);
        }

        static Camera CameraFor(GameObject go)
        {
            Camera main = Camera.main;
            // The main camera is used if it renders the object's layer; otherwise the first
            // enabled camera that does; otherwise the main camera, which may be null.
            if (main != null && (main.cullingMask & (1 << go.layer)) != 0) return main;
            return Engine.AllComponents<Camera>().FirstOrDefault(c => c.enabled && (c.cullingMask & (1 << go.layer)) != 0) ?? main;
        }

        // ---- touches -------------------------------------------------------------------------

        static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
        {
            // Each fake touch is a single tap lasting one frame.
            return new Touch { fingerId = id, position = position, rawPosition = position, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = Time.FrameLength };
        }

        void Touches(Vector2 mouse, bool held, params Touch[] touches)
        {
            // Touches and the mouse are set together so code reading either input sees the same
            // point, then one frame runs.
            Input.SetTouches(touches);
            Input.SetMouse(mouse, held);
            Frames(1);
        }

        void Release()
        {
            // One frame with no touches after an Ended phase, so readers see the finger gone; the
            // mouse stays as the last Touches call left it, released.
            Input.SetTouches();
            Frames(1);
        }

        public void Tap(string target) { Tap(ScreenPoint(target)); }

        public void Tap(Vector2 p)
        {
            // Three frames: press with the button held, end with the button released, then no
            // touches.
            Touches(p, true, Finger(0, p, Vector2.zero, TouchPhase.Began));
            Touches(p, false, Finger(0, p, Vector2.zero, TouchPhase.Ended));
            Release();
        }

        public void Drag(string from, string to) { Drag(ScreenPoint(from), ScreenPoint(to)); }

        /// <summary>Moves one finger from one point to the other and lets go there, still moving.</summary>
        public void Drag(Vector2 from, Vector2 to, int steps = 30)
        {
            // With the default 30 steps, a drag takes 1 + 30 + 1 + 1 = 33 frames, and each moved
            // frame carries the step since the last one as its delta.
            Touches(from, true, Finger(0, from, Vector2.zero, TouchPhase.Began));
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                // The fraction reaches 1 on the last step, so the final moved frame lands exactly
                // on the target.
                Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
                Touches(p, true, Finger(0, p, p - last, TouchPhase.Moved));
                last = p;
            }
            Touches(to, false, Finger(0, to, Vector2.zero, TouchPhase.Ended));
            Release();
        }

        /// <summary>Two fingers moving together across half the screen height, as the parent gates ask.</summary>
        public void Swipe(string direction)
        {
            Vector2 dir = direction == "left" ? Vector2.left : direction == "right" ? Vector2.right
                : direction == "up" ? Vector2.up : direction == "down" ? Vector2.down : throw new ArgumentException("swipe left|right|up|down");
            Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // The fingers sit 80 px apart in each axis around the centre and start a quarter of
            // the screen height behind it, against the direction. Moving half the height leaves
            // them a quarter past the centre.
            Vector2 a = center + new Vector2(-40, -40) - dir * Screen.height * 0.25f;
            Vector2 b = center + new Vector2(40, 40) - dir * Screen.height * 0.25f;
            const int steps = 15;
            // Fifteen equal steps covering half the screen height: on a 600-pixel screen, 20 px
            // per frame.
            Vector2 step = dir * Screen.height * 0.5f / steps;
            // The mouse follows finger 0.
            Touches(a, true, Finger(0, a, Vector2.zero, TouchPhase.Began), Finger(1, b, Vector2.zero, TouchPhase.Began));
            for (int i = 0; i < steps; i++)
            {
                a += step; b += step;
                Touches(a, true, Finger(0, a, step, TouchPhase.Moved), Finger(1, b, step, TouchPhase.Moved));
            }
            Touches(a, false, Finger(0, a, Vector2.zero, TouchPhase.Ended), Finger(1, b, Vector2.zero, TouchPhase.Ended));
            Release();
        }

        /// <summary>A UI Button or Toggle, as a tap on it would.</summary>
        public void Click(string target)
        {
            GameObject go = Find(target) ?? throw new ArgumentException("no active object " + target);
            // Any Selectable is accepted, and SimulateClick acts on it directly, without touch
            // input.
            Selectable s = go.GetComponent<Selectable>() ?? throw new ArgumentException(target + " is no Button or Toggle");
            s.SimulateClick();
            Frames(1);
        }

        /// <summary>The messages that a scene's own wiring (an animation event, the OS, another program) sends and no built object sends itself.</summary>
        static readonly string[] WiredMessages = { "OnApplicationPause", "dropFruitInLine", "dropFruitBetweenRestrictions", "throwFoodOnFloor", "activateButton", "bounce", "switchLanguage" };

        /// <summary>What a scene's own wiring would send: VALUE a number, x,y,z, a word or an object's name.</summary>
        public void Send(string target, string message, string value)
        {
            GameObject go = Find(target) ?? throw new ArgumentException("no active object " + target);
            // Only the listed messages can be sent; anything else is rejected before the object is
            // touched.
            if (!WiredMessages.Contains(message)) throw new ArgumentException("send takes only " + string.Join(", ", WiredMessages));
            // Without a value, the message is sent with no argument.
            if (value == null) go.SendMessage(message);
            else go.SendMessage(message, ValueFor(go, message, ParseValue(value)));
            Frames(1);
        }

        /// <summary>
        /// The value as the receiver's parameter takes it, where none takes it as it is: a word that names a
        /// value of its enum (switchLanguage fr), a whole number for a float, an object's component (its Transform).
        /// </summary>
        static object ValueFor(GameObject go, string message, object value)
        {
            // Gathers the parameter type of every one-parameter method named after the message on
            // any component of the object, public or not.
            Type[] types = go.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.Name == message && m.GetParameters().Length == 1).Select(m => m.GetParameters()[0].ParameterType).ToArray();
            // If any receiver already accepts the parsed value, it is passed unchanged.
            if (types.Any(t => t.IsInstanceOfType(value))) return value;
            foreach (Type t in types)
            {
                // Conversions are tried type by type and the first that fits wins: "switchLanguage
                // fr" reaches here as the string "fr" and becomes the enum member it names.
                if (value is string s && t.IsEnum && Enum.TryParse(t, s, out object e)) return e;
                // ParseValue turns "3" into an int, so a float parameter gets 3f.
                if (value is int i && t == typeof(float)) return (float)i;
                // An object's name becomes that object's component of the parameter type, such as
                // its Transform.
                if (value is GameObject g && typeof(Component).IsAssignableFrom(t) && g.GetComponent(t) != null) return g.GetComponent(t);
            }
            // If nothing fits, the parsed value goes as it is.
            return value;
        }

        static object ParseValue(string value)
        {
            // The order decides: "1,2,3" becomes a Vector3, "2" an int, "2.5" a float, "true" a
            // bool, the name of an active object that GameObject, and anything else stays a
            // string. A three-part value with a non-number throws.
            string[] parts = value.Split(',');
            if (parts.Length == 3) return new Vector3(Number(parts[0]), Number(parts[1]), Number(parts[2]));
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) && !value.Contains('.')) return i;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            if (value == "true" || value == "false") return value == "true";
            GameObject go = Find(value);
            return go != null ? (object)go : value;
        }

        // ---- look ----------------------------------------------------------------------------

        public string Look()
        {
            var sb = new StringBuilder();
            // Header: level index and name, then the time scale.
            sb.AppendLine("level " + Application.loadedLevel + " " + Application.loadedLevelName + ", time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
            var counts = new Dictionary<string, int>();
            List<GameObject> active = Engine.SceneObjects().Where(g => g.activeInHierarchy).ToList();
            // Only names shared by several active objects get #n suffixes, counted in the same
            // order Find uses, so each printed id can be passed back to Find.
            var shared = active.GroupBy(g => g.name).Where(g => g.Count() > 1).Select(g => g.Key).ToHashSet();
            foreach (GameObject go in active)
            {
                counts[go.name] = counts.TryGetValue(go.name, out int c) ? c + 1 : 1;
                string id = shared.Contains(go.name) ? go.name + "#" + counts[go.name] : go.name;
                Vector2 screen = ScreenPoint(go);
                sb.Append("  ").Append(id);
                // The tag is shown only when set.
                if (go.tag != "Untagged") sb.Append(" [").Append(go.tag).Append(']');
                sb.Append(" at ").Append(go.transform.position);
                if (!float.IsNaN(screen.x)) sb.Append(" screen ").Append(screen);
                // Rotation and scale appear only when they differ from the defaults.
                if (go.transform.localEulerAngles != Vector3.zero) sb.Append(" angles ").Append(go.transform.localEulerAngles);
                if (go.transform.localScale != Vector3.one) sb.Append(" scale ").Append(go.transform.localScale);
                if (go.GetComponent<Toggle>()?.isOn == true) sb.Append(" on");
                string text = TextOf(go);
                // Newlines are escaped so each object stays on one output line.
                if (!string.IsNullOrEmpty(text)) sb.Append(" text \"").Append(text.Replace("\n", "\\n")).Append('"');
                Material mat = go.GetComponent<Renderer>()?.sharedMaterial;
                if (mat != null && mat.mainTexture != null) sb.Append(" material \"").Append(mat.name).Append("\" texture ").Append(mat.mainTexture.name);
                // Alpha is shown with two decimals, and only when below 1.
                if (mat != null && mat.color.a < 1) sb.Append(" alpha ").Append(mat.color.a.ToString("0.00", CultureInfo.InvariantCulture));
                Mesh mesh = go.GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh != null && mesh.name != "Cube") sb.Append(" mesh ").Append(mesh.name); // a box's mesh goes unnamed
                sb.AppendLine();
            }
            return sb.ToString();
        }

        static string TextOf(GameObject go)
        {
            // A Text counts only if enabled, a TextMesh always, a GUIText only if enabled; the
            // first found wins.
            Text t = go.GetComponent<Text>();
            if (t != null && t.enabled) return t.text;
            TextMesh tm = go.GetComponent<TextMesh>();
            if (tm != null) return tm.text;
            GUIText gt = go.GetComponent<GUIText>();
            if (gt != null && gt.enabled) return gt.text;
            return null;
        }
    }

    /// <summary>
    /// Puts the game's static fields back as they were before the first run, so that every run in one
    /// process starts like a new launch of the app.
    /// </summary>
    static class Statics
    {
        /// <summary>
        /// Null until the first Restore, which fills it.
        /// </summary>
        static List<(FieldInfo field, object value)> saved;

        static IEnumerable<FieldInfo> Fields()
        {
            // Fields of every type in the game's assembly, plus the engine assembly's types
            // outside the UnityEngine namespaces, including those with no namespace.
            IEnumerable<Type> types = typeof(UIMenu).Assembly.GetTypes()
                .Concat(typeof(UnityEngine.Object).Assembly.GetTypes().Where(t => t.Namespace == null || !t.Namespace.StartsWith("UnityEngine")));
            foreach (Type t in types)
            {
                // Open generic definitions are skipped, because their static fields cannot be read
                // without type arguments.
                if (t.IsGenericTypeDefinition) continue;
                // DeclaredOnly lists each field once, on its declaring type; constants and
                // readonly fields are left out, so only assignable fields are saved.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) yield return f;
            }
        }

        static object Copy(object v)
        {
            // Arrays get a shallow clone, so later writes into their slots do not reach the
            // snapshot; the elements are still shared.
            if (v is Array a) return a.Clone();
            // Generic lists are rebuilt as a new list of the same type; any other value, including
            // other collections, is kept as the same reference.
            if (v is IList list && v.GetType().IsGenericType) { var n = (IList)Activator.CreateInstance(v.GetType()); foreach (object e in list) n.Add(e); return n; }
            return v;
        }

        public static void Restore()
        {
            // The first call only records; later calls write copies so the snapshot stays
            // untouched for the next run.
            if (saved == null) { saved = Fields().Select(f => (f, Copy(f.GetValue(null)))).ToList(); return; }
            foreach (var (field, value) in saved) field.SetValue(null, Copy(value));
        }
    }
}
