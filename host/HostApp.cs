/*
 * Drives the program from text: Parse turns arguments into Options, Start builds the engine state
 * and loads the chosen scene, and Execute runs one command against the live scene. Commands locate
 * objects by slash paths through Find and act on their UI components. The engine then advances 0.2
 * seconds so the effects take hold before the result text is returned. Show prints the active
 * objects with the same paths that click, call and type accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part: registers the scenes and prefabs, creates what a first scene would hold,
/// signs the user in, loads a scene and runs the text commands.
/// </summary>
public static class HostApp
{
    /// <summary>
    /// Fixed step length that every Engine.Run call here is given.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    public class Options
    {
        public string scene = "Hall";
        public GameMode mode = GameMode.Single;
        public string userFile;
        public int seed = 1;
        public string record;   // a replay record: the room members, then the room's game messages
    }

    /// <summary>
    /// Each flag consumes the next argument through args[++i], and any other word becomes the scene
    /// name, with the last such word winning. --web, --room and --map write straight into
    /// NetManager and Engine statics rather than into Options.
    /// </summary>
    public static Options Parse(string[] args)
    {
        Options o = new Options();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--mode": o.mode = (GameMode)Enum.Parse(typeof(GameMode), args[++i]); break;
                case "--user": o.userFile = args[++i]; break;
                case "--seed": o.seed = int.Parse(args[++i]); break;
                case "--record": o.record = args[++i]; break;
                case "--web": NetManager.webServerUrl = args[++i]; break;
                case "--room":
                    string[] hp = args[++i].Split(':');
                    NetManager.roomServerHost = hp[0];
                    NetManager.roomServerPort = int.Parse(hp[1]);
                    break;
                case "--map":
                    string[] kv = args[++i].Split('=');
                    Engine.HostMap[kv[0]] = kv[1];
                    break;
                default: o.scene = args[i]; break;
            }
        }
        return o;
    }

    /// <summary>
    /// Engine state and registrations are cleared and the random seed fixed before any scene is
    /// registered or object created, so each start begins alike. User data, system data and the
    /// game mode are all set before the scene loads.
    /// </summary>
    public static void Start(Options o)
    {
        Engine.Reset();
        Engine.ClearRegistrations();
        gcloud_voice.GCloudVoice.Reset();
        UnityEngine.Random.InitState(o.seed);
        Scenes.Register();

        GlobalListener listener = new GameObject("GlobalListener").AddComponent<GlobalListener>();
        GVoiceController voice = new GameObject("GVoiceController").AddComponent<GVoiceController>();

        string userFile = o.userFile ?? Path.Combine(AppContext.BaseDirectory, "data", "user.json");
        NetManager.Instance().userData = JsonMapper.ToObject<UserData>(File.ReadAllText(userFile));
        NetManager.Instance().systemConfigData = JsonMapper.ToObject<SystemConfigData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "system.json")));
        voice.Setup();
        listener.StartCoroutineForLocation();

        CatanIsland.GameSettingControl.Instance().mode = o.mode;
        UnityEngine.SceneManagement.SceneManager.LoadScene(o.scene);
        Engine.Run(0.5f, FrameTime);
        // A replay starts only after the scene has had its first half second of frames, and it
        // then gets another half second of its own.
        if (o.record != null)
        {
            CommonFunc.StartReplay(File.ReadAllText(o.record));
            Engine.Run(0.5f, FrameTime);
        }
    }

    /// <summary>Runs one command line and returns what it prints.</summary>
    public static string Execute(string line)
    {
        // Splits into at most three parts, so the rest of the line keeps its spaces: "type
        // Canvas/Name hello world" gives arg1 Canvas/Name and rest "hello world".
        string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return "";
        }
        // A path with spaces is quoted ("a b/c"); click and show take the rest of the line.
        string whole = line.Trim().Substring(parts[0].Length).Trim();
        if (whole.StartsWith("\""))
        {
            int end = whole.IndexOf('"', 1);
            parts = new[] { parts[0], whole.Substring(1, end - 1), whole.Substring(end + 1).Trim() };
            whole = parts[1];
        }
        string arg1 = parts.Length > 1 ? parts[1] : null;
        string rest = parts.Length > 2 && parts[2] != "" ? parts[2] : null;
        string result = "";
        switch (parts[0])
        {
            case "click": result = Click(whole); break;
            case "call": result = Call(arg1, rest); break;
            case "type": result = Type(arg1, rest ?? ""); break;
            case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg1)); break;
            case "pause": Engine.Pause(arg1 == "1"); break;
            case "focus": Engine.Focus(arg1 == "1"); break;
            // wait, show and quit return before the shared 0.2-second run below; wait instead runs
            // for its own number of seconds.
            case "wait": Engine.Run(float.Parse(arg1), FrameTime); return "";
            case "show": return Show(whole == "" ? null : whole);
            case "quit": Engine.QuitRequested = true; return "";
            default: return "unknown command: " + parts[0] + "\n";
        }
        // Runs after every other command, errors from click, call and type included, so the
        // listeners, coroutines and scene loads they start can advance before the next command.
        Engine.Run(0.2f, FrameTime);
        return result;
    }

    /// <summary>An object by path from a scene root, inactive ones included.</summary>
    public static GameObject Find(string path)
    {
        // Splits at the first slash only: the first segment must equal a root's name, and
        // Transform.Find resolves the rest. Roots may share a name, so each one is tried; e.g.
        // Canvas/Panel/OK checks every root named Canvas for Panel/OK.
        string[] names = path.Split(new[] { '/' }, 2);
        foreach (GameObject root in Engine.Roots())
        {
            if (root.name != names[0])
            {
                continue;
            }
            if (names.Length == 1)
            {
                return root;
            }
            Transform t = root.transform.Find(names[1]);
            if (t != null)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Only an object active in the hierarchy responds. A Button takes precedence over a Toggle,
    /// and both over an EventTrigger. A non-interactable button is reported instead of invoked, and
    /// setting Toggle.isOn raises the toggle's value-changed listeners.
    /// </summary>
    static string Click(string path)
    {
        GameObject go = Find(path);
        if (go == null || !go.activeInHierarchy)
        {
            return "not shown: " + path + "\n";
        }
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (button != null)
        {
            if (!button.interactable)
            {
                return "disabled: " + path + "\n";
            }
            button.onClick.Invoke();
        }
        else if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
        }
        else if (trigger != null)
        {
            // A board piece on the Ignore Raycast layer (2) is not hit by a click.
            if (go.layer == 2)
            {
                return "not clickable: " + path + "\n";
            }
            PointerEventData data = new PointerEventData();
            foreach (EventTrigger.Entry entry in trigger.triggers)
            {
                // Only Select and PointerClick entries fire, each getting the same event data
                // object with nothing set.
                if (entry.eventID == EventTriggerType.Select || entry.eventID == EventTriggerType.PointerClick)
                {
                    entry.callback.Invoke(data);
                }
            }
        }
        else
        {
            return "nothing to click at " + path + "\n";
        }
        return "";
    }

    /// <summary>
    /// Invokes the first method found, public or not, named by the first word of rest, searching
    /// the object's components in order. A one-parameter method gets the remaining text as a
    /// string, or as a value type through Convert.ChangeType, so the word 3 becomes int 3. Other
    /// parameters get null, which reflection passes as the default for value types.
    /// </summary>
    static string Call(string path, string rest)
    {
        GameObject go = Find(path);
        if (go == null || rest == null)
        {
            return "not found: " + path + "\n";
        }
        string[] words = rest.Split(new[] { ' ' }, 2);
        foreach (Component c in go.GetComponents<Component>())
        {
            MethodInfo m = c.GetType().GetMethod(words[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null)
            {
                continue;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1)
            {
                Type t = ps[0].ParameterType;
                args[0] = t == typeof(string) ? (words.Length > 1 ? words[1] : "") : t.IsValueType && words.Length > 1 ? Convert.ChangeType(words[1], t) : null;
            }
            m.Invoke(c, args);
            return "";
        }
        return "no method " + words[0] + " at " + path + "\n";
    }

    static string Type(string path, string text)
    {
        GameObject go = Find(path);
        InputField field = go != null ? go.GetComponent<InputField>() : null;
        if (field == null)
        {
            return "no input field at " + path + "\n";
        }
        // The child label named Text is set as well as the field itself, whose text setter raises
        // the field's value-changed listeners.
        Transform label = go.transform.Find("Text");
        if (label != null && label.GetComponent<Text>() != null)
        {
            label.GetComponent<Text>().text = text;
        }
        field.text = text;
        return "";
    }

    /// <summary>The active texts and buttons under a path (the whole scene without one).</summary>
    public static string Show(string path = null)
    {
        // With a path, output starts at that object, but its lines carry the full root path from
        // PathOf, so they can be pasted back into commands. An inactive object yields an empty
        // string.
        StringBuilder sb = new StringBuilder();
        if (path != null)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                return "not found: " + path + "\n";
            }
            Transform parent = go.transform.parent;
            Print(sb, go.transform, parent == null ? "" : PathOf(parent) + "/");
        }
        else
        {
            sb.Append("scene ").Append(Engine.ActiveScene).Append('\n');
            foreach (GameObject root in Engine.Roots())
            {
                Print(sb, root.transform, "");
            }
        }
        return sb.ToString();
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>
    /// Depth-first; an inactive object is skipped together with its whole subtree. An object can
    /// give two lines: one for non-empty Text with newlines written as \n, and one for a Button,
    /// Toggle or InputField with its type in lower case, e.g. Canvas/Sound  [toggle on]. Other
    /// selectables are not listed.
    /// </summary>
    static void Print(StringBuilder sb, Transform t, string prefix)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        string path = prefix + t.name;
        Text text = t.GetComponent<Text>();
        Selectable sel = t.GetComponent<Selectable>();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            sb.Append(path).Append("  \"").Append(text.text.Replace("\n", "\\n")).Append("\"\n");
        }
        if (sel is Button || sel is Toggle || sel is InputField)
        {
            sb.Append(path).Append("  [").Append(sel.GetType().Name.ToLower());
            if (sel is Toggle)
            {
                sb.Append(((Toggle)sel).isOn ? " on" : " off");
            }
            sb.Append(sel.interactable ? "" : " disabled").Append("]\n");
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Print(sb, t.GetChild(i), path + "/");
        }
    }
}
