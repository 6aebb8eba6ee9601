// The start: a console program that plays the part of the Unity player. It builds each scene the
// way the editor would have laid it out, and reads commands, one per line, from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartUtil;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Each line of standard input runs as one command until ReadLine returns null at end of
        /// input. The first argument, if given, is the persistent data path; otherwise
        /// ./PersistentData is used.
        /// </summary>
        public static void Main(string[] args)
        {
            var player = new Player(args.Length > 0 ? args[0] : "./PersistentData", Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null) player.Execute(line);
        }
    }

    /// <summary>
    /// Runs the scenes and carries out the commands of a user: load, set, click, call, point, key,
    /// kinect, wait, show and fields.
    /// </summary>
    public partial class Player
    {
        readonly TextWriter output;
        /// <summary>
        /// Counts scene builds. Every registered builder increments it, so Frame can compare it
        /// before and after a frame to tell whether a scene was built during that frame.
        /// </summary>
        int loads;

        public Player(string persistentDataPath, TextWriter output)
        {
            this.output = output;
            PlayerLoop.Reset();
            Application.persistentDataPath = persistentDataPath;
            // The build list takes the names in Scenes order. Build index 0 is S1login, 1 is
            // S2nuevoUsuario and so on, matching the indices that the buttons and LoadScene(0)
            // use.
            PlayerLoop.SetBuildScenes(Scenes.Select(s => s.Key).ToArray());
            foreach (var scene in Scenes)
            {
                // The builder is copied into a local so the lambda below captures this iteration's
                // builder.
                Action build = scene.Value;
                // Clearing first leaves changeHooks holding only the hooks that the new scene's
                // builder registers. loads rises only after the build has finished.
                PlayerLoop.RegisterScene(scene.Key, () => { changeHooks.Clear(); build(); loads++; });
            }
            // Index 0 is S1login. Because loads changes during the frame that builds it, Frame
            // runs one more frame after it.
            SceneManager.LoadScene(0);
            Frame();
        }

        /// <summary>Runs a frame, and one more after a scene load so that its scripts have started.</summary>
        public void Frame()
        {
            int before = loads;
            PlayerLoop.RunFrame();
            // Only one extra frame runs, even if that second frame builds yet another scene.
            if (loads != before) PlayerLoop.RunFrame();
        }

        public void Execute(string line)
        {
            int hash = line.IndexOf('#');
            // Text after a '#' is dropped, and the line splits once at the first space. For
            // example, "set InputPeso 70 # kg" gives the command "set" and the rest "InputPeso
            // 70".
            string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Trim().Split(new[] { ' ' }, 2);
            // Blank lines and comment-only lines do nothing.
            if (words[0] == "") return;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            // Any exception is printed instead of escaping, so one failing command does not end
            // the input loop in Main.
            try
            {
                switch (words[0])
                {
                    case "load": SceneManager.LoadScene(rest); Frame(); break;
                    case "set": Set(rest); break;
                    case "click": Click(rest); break;
                    case "call": Call(rest); break;
                    case "point": Point(rest); break;
                    // The key name is parsed into a KeyCode case-sensitively. An unknown name
                    // throws, and the exception is printed.
                    case "key": PlayerLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); Frame(); break;
                    // Only the full path is stored. The Exercise builder reads it, so this command
                    // has to come before ExerciseScene is loaded.
                    case "kinect": recordingFile = Path.GetFullPath(rest); break;
                    // The invariant culture makes "0.5" parse the same under any system locale.
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "show": Show(); break;
                    case "fields": Fields(Find(rest)); break;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown inside methods called through reflection arrive wrapped. One
                // level is unwrapped so that the script's own exception is printed.
                if (e is TargetInvocationException) e = e.InnerException;
                output.WriteLine("Exception: " + e);
            }
        }

        GameObject Find(string name)
        {
            // GameObject.Find sees only active objects. An object in a deactivated panel, such as
            // the buttons under LastRepetition, cannot be targeted until a script activates it.
            GameObject go = GameObject.Find(name);
            if (go == null) throw new ArgumentException("no active object named " + name);
            return go;
        }

        void Wait(float seconds)
        {
            // Frames run until Time.time reaches the end, so zero or negative seconds run no
            // frame. The loop depends on each frame advancing Time.time.
            float end = Time.time + seconds;
            while (Time.time < end) Frame();
        }

        void Set(string args)
        {
            // The split is at the first space only, so an input's value may itself contain spaces.
            // A dropdown's value must be an integer index.
            string[] parts = args.Split(new[] { ' ' }, 2);
            GameObject go = Find(parts[0]);
            string value = parts.Length > 1 ? parts[1] : "";
            // An input field is checked first, then a TMP dropdown, then a legacy Dropdown such as
            // the Results scene's session list.
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input) input.text = value;
            else if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown drop) drop.value = int.Parse(value);
            else go.GetComponent<Dropdown>().value = int.Parse(value);
            // The hook plays the part of On Value Changed. Objects with no registered hook only
            // get the frame.
            if (changeHooks.TryGetValue(go, out Action hook)) hook();
            Frame();
        }

        void Click(string name)
        {
            GameObject go = Find(name);
            Button button = go.GetComponent<Button>();
            // A disabled button is reported, and nothing runs, not even a frame.
            if (!button.interactable)
            {
                output.WriteLine(name + " is not interactable");
                return;
            }
            // The clicked object becomes the selected one before the listeners run, so a listener
            // that reads currentSelectedGameObject sees this button.
            EventSystem.current.currentSelectedGameObject = go;
            button.onClick.Invoke();
            Frame();
        }

        void Call(string args)
        {
            // "call nextExercise" yields a single part, so only methods without parameters can
            // match it.
            string[] parts = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Objects are searched parents before children. Only scripts from the game's assembly,
            // the one holding Game_settings, are considered. The first script with a public method
            // of that name and argument count wins, and later matches are never called.
            foreach (GameObject go in SceneObjects())
                foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>().Where(s => s.GetType().Assembly == typeof(Game_settings).Assembly))
                {
                    MethodInfo method = script.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[0] && m.GetParameters().Length == parts.Length - 1);
                    if (method == null) continue;
                    // Each argument string is converted to its parameter's type with the invariant
                    // culture, so a method taking an int receives "2" as the int 2.
                    object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(parts[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    object result = method.Invoke(script, values);
                    // Only non-void results are printed, through Describe.
                    if (method.ReturnType != typeof(void)) output.WriteLine(Describe(result));
                    Frame();
                    return;
                }
            output.WriteLine("no public method " + parts[0] + " with " + (parts.Length - 1) + " arguments in this scene");
        }

        void Point(string args)
        {
            // The second word is an x offset added to the object's position. It is required,
            // because parts[1] is always read.
            string[] parts = args.Split(' ');
            GameObject go = Find(parts[0]);
            PlayerLoop.SetMousePosition(go.transform.position + new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), 0, 0));
            // Every click handler on the object itself, not on its children, is called with a new
            // event for the current EventSystem.
            foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(new PointerEventData(EventSystem.current));
            Frame();
        }

        /// <summary>Every object of the scene, active or not, parents before children.</summary>
        static IEnumerable<GameObject> SceneObjects()
        {
            return PlayerLoop.Roots().SelectMany(Tree);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            // Depth-first, with each object yielded before its children, so a child is never
            // listed ahead of its parent.
            yield return go;
            foreach (Transform child in go.transform)
                foreach (GameObject d in Tree(child.gameObject)) yield return d;
        }

        void Show()
        {
            output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            // Only objects active in the hierarchy are listed. Each one is reported as the first
            // kind it matches, in the order below.
            foreach (GameObject go in SceneObjects().Where(g => g.activeInHierarchy))
            {
                if (go.GetComponent<TMP_InputField>() is TMP_InputField input) output.WriteLine("  " + go.name + " [input] \"" + input.text + "\"");
                else if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown drop) ShowDropdown(go.name, drop.value, drop.options.Select(o => o.text).ToList());
                else if (go.GetComponent<Dropdown>() is Dropdown legacy) ShowDropdown(go.name, legacy.value, legacy.options.Select(o => o.text).ToList());
                else if (go.GetComponent<Button>() is Button button) output.WriteLine("  " + go.name + " [button] " + (button.interactable ? "enabled" : "disabled"));
                else if (go.GetComponent<Chart>() is Chart chart)
                {
                    output.WriteLine("  " + go.name + " [chart] \"" + chart.chartOptions.title.mainTitle + "\" " + string.Join(", ", chart.chartData.categories));
                    foreach (Series s in chart.chartData.series)
                        output.WriteLine("    series \"" + s.name + "\" " + s.data.Count + ": " + Describe(s.data.Select(d => d.value).ToList()));
                }
                else if (go.GetComponent<Image>() is Image image && go.name.StartsWith("Alert")) output.WriteLine("  " + go.name + " [alert] " + (image.enabled ? "on" : "off"));
                else if (go.GetComponent<TMP_Text>() is TMP_Text text && text.text != "" && go.transform.parent?.GetComponent<TMP_InputField>() == null)
                    output.WriteLine("  " + go.name + ": \"" + text.text.Replace("\n", "\\n") + "\"" + (text.enabled ? "" : " (off)"));
            }
        }

        void ShowDropdown(string name, int value, List<string> options)
        {
            // An index past the options prints empty quotes: value 3 with 2 options gives 3 "" of
            // 2.
            output.WriteLine("  " + name + " [dropdown] " + value + " \"" + (value < options.Count ? options[value] : "") + "\" of " + options.Count);
        }

        void Fields(GameObject go)
        {
            // For each component, the type name is printed, then every public instance field
            // through Describe. Non-public serialized fields are not listed.
            foreach (Component c in go.GetComponents<Component>())
            {
                output.WriteLine(c.GetType().Name);
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    output.WriteLine("  " + f.Name + " = " + Describe(f.GetValue(c)));
            }
        }

        static string Describe(object value)
        {
            // Strings print as text rather than as lists of characters. A destroyed Unity object
            // compares false and prints "null". Other scalars use the invariant culture.
            if (value is string || !(value is IEnumerable list)) return value is UnityEngine.Object o && !o ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "null";
            List<object> items = list.Cast<object>().ToList();
            // Collections print their count and at most 8 items, each described recursively. For
            // example, 10 floats print as "10 [v0, ..., v7, ...]".
            return items.Count + " [" + string.Join(", ", items.Take(8).Select(Describe)) + (items.Count > 8 ? ", ..." : "") + "]";
        }
    }
}
