// The start: does the engine's part (settings, the scene, the frame loop) and turns typed commands into a player's taps.
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Start
{
    const float SETTLE_SECONDS = 1.5f; // game time run after each command, so responses and closing animations finish
    const string USAGE = "commands: tap <Script> <Method> [args...] | click <name or label>[#n] | type <InputField> <text...> | back | drag <dx> | wait <seconds> | print | quit";
    static int shownUrls;

    public static void Main()
    {
        Boot();
        Console.Write(Do("print"));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Console.IsInputRedirected && line.Trim() != "") Console.WriteLine("> " + line.Trim());
            Console.Write(Do(line));
        }
        // The engine writes PlayerPrefs to disk when the app quits.
        PlayerPrefs.Save();
    }

    static string Env(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// The settings go in before any game class reads them (GameConfig and UserData build their URLs from HOST when first touched).
    /// </summary>
    public static void Boot()
    {
        string host = Env("GAME_SERVER", "http://127.0.0.1:5080").TrimEnd('/');
        Constants.HOST = host;
        Constants.IMAGE_RESOURCE_PATH = host + "/uploads/images/";
        Constants.SOUND_RESOURCE_PATH = host + "/uploads/sounds/";
        GameConfig.instance.firebaseDatabaseUrl = host + "/firebase/";
        string data = Path.GetFullPath(Env("GAME_DATA", "playerdata"));
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Engine.deviceId = Env("GAME_DEVICE_ID", Environment.MachineName);
        string[] size = Env("GAME_SCREEN", "1080x1920").Split('x');
        Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), false);
        Engine.networkReachable = Env("GAME_NETWORK", "on") != "off";
        SceneBuilder.Build();
        Run(new StringWriter(), 2f);
    }

    /// <summary>
    /// Runs one typed command and returns what it printed.
    /// </summary>
    public static string Do(string command)
    {
        var w = new StringWriter();
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0] == "quit") return string.Empty;
        string rest = string.Join(" ", words.Skip(1));
        try
        {
            switch (words[0])
            {
                case "tap" when words.Length >= 3: Tap(w, words[1], words[2], words.Skip(3).ToArray()); break;
                case "click" when words.Length >= 2: Click(w, rest); break;
                case "type" when words.Length >= 2: TypeInto(w, words[1], string.Join(" ", words.Skip(2))); break;
                case "back": Engine.PressKey(KeyCode.Escape); break;
                case "drag" when words.Length == 2: Drag(w, Number(words[1])); break;
                case "wait" when words.Length == 2: Run(w, Number(words[1])); return w.ToString();
                case "print": Print(w); return w.ToString();
                default: w.WriteLine(USAGE); return w.ToString();
            }
        }
        catch (Exception e)
        {
            w.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        Run(w, SETTLE_SECONDS);
        return w.ToString();
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Run(TextWriter w, float seconds)
    {
        try
        {
            Engine.Run(seconds);
        }
        catch (Exception e)
        {
            w.WriteLine("error in the game: " + (e.InnerException ?? e));
        }
        for (; shownUrls < Engine.openedUrls.Count; shownUrls++) w.WriteLine("opened: " + Engine.openedUrls[shownUrls]);
    }

    /// <summary>
    /// Active objects of the scene in hierarchy order (prefab copies included, as they are parented into it).
    /// </summary>
    static IEnumerable<T> Active<T>() where T : Component
    {
        return SceneBuilder.roots.Where(r => r.activeSelf).SelectMany(r => r.GetComponentsInChildren<T>());
    }

    static void Tap(TextWriter w, string scriptName, string methodName, string[] args)
    {
        var script = Active<MonoBehaviour>().FirstOrDefault(s => s.GetType().Name == scriptName);
        if (script == null) { w.WriteLine("no active " + scriptName); return; }
        var method = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == methodName && args.Length <= m.GetParameters().Length)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null) { w.WriteLine("no method " + scriptName + "." + methodName + " for " + args.Length + " argument(s)"); return; }
        var parameters = method.GetParameters();
        var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : (p.IsOptional ? p.DefaultValue : null)).ToArray();
        method.Invoke(script, values);
    }

    /// <summary>
    /// Numbers, words and enums as they are; a GameObject or component by the name of an active object.
    /// </summary>
    static object Convert(string arg, Type type)
    {
        if (type == typeof(GameObject)) return Active<Transform>().First(t => t.name == arg).gameObject;
        if (typeof(Component).IsAssignableFrom(type)) return Active<Transform>().Select(t => t.GetComponent(type)).First(c => c != null && c.name == arg);
        if (type.IsEnum) return Enum.Parse(type, arg, true);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static string Label(Component c)
    {
        var text = c.GetComponentInChildren<Text>();
        return text == null ? string.Empty : text.text;
    }

    /// <summary>
    /// The topmost active, interactable button with that object name (with or without "(Clone)") or label; "name#2" picks the
    /// second of them in hierarchy order.
    /// </summary>
    static void Click(TextWriter w, string nameOrLabel)
    {
        int hash = nameOrLabel.LastIndexOf('#'), n = 0;
        if (hash > 0 && int.TryParse(nameOrLabel.Substring(hash + 1), out n)) nameOrLabel = nameOrLabel.Substring(0, hash);
        var buttons = Active<Button>().Where(b => b.interactable &&
            (b.name.Replace("(Clone)", "") == nameOrLabel || b.name == nameOrLabel || Label(b) == nameOrLabel)).ToList();
        var button = n > 0 ? buttons.ElementAtOrDefault(n - 1) : buttons.LastOrDefault();
        if (button == null) { w.WriteLine("no active button " + nameOrLabel + (n > 0 ? "#" + n : "")); return; }
        button.onClick.Invoke();
    }

    static void TypeInto(TextWriter w, string fieldName, string text)
    {
        var field = Active<InputField>().LastOrDefault(f => f.name == fieldName);
        if (field == null) { w.WriteLine("no active input field " + fieldName); return; }
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    /// <summary>
    /// Moves the carousel content by dx (negative: to the next character) and ends the drag there.
    /// </summary>
    static void Drag(TextWriter w, float dx)
    {
        var carousel = Active<CharactersScrollViewScript>().FirstOrDefault();
        if (carousel == null) { w.WriteLine("no active CharactersScrollViewScript"); return; }
        var content = carousel.GetComponent<ScrollRect>().content.transform;
        content.position = content.position + new Vector3(dx, 0, 0);
        carousel.OnEndDrag(new PointerEventData(EventSystem.current));
    }

    /// <summary>
    /// The active screens in drawing order, each with its active objects: texts, input fields, buttons and images.
    /// </summary>
    static void Print(TextWriter w)
    {
        for (int i = 0; i < SceneBuilder.canvas.transform.childCount; i++)
        {
            var screen = SceneBuilder.canvas.transform.GetChild(i);
            if (!screen.gameObject.activeSelf) continue;
            w.WriteLine("[" + screen.name + "]");
            PrintTree(w, screen, "  ", null, new List<Transform>());
        }
    }

    /// <summary>
    /// One line per active object that shows something; a button's label is part of the button's line.
    /// </summary>
    static void PrintTree(TextWriter w, Transform parent, string indent, Text label, List<Transform> skip)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var t = parent.GetChild(i);
            if (!t.gameObject.activeSelf || (label != null && t == label.transform) || skip.Contains(t)) continue;
            string line = Describe(t);
            var button = t.GetComponent<Button>();
            // A button's plain image children (a lock, a mark) are named on its line.
            var marks = button == null ? new List<Transform>() : Enumerable.Range(0, t.childCount).Select(t.GetChild)
                .Where(c => c.gameObject.activeSelf && c.childCount == 0 && c.GetComponent<Image>() != null && c.GetComponent<Button>() == null).ToList();
            if (line != null) w.WriteLine(indent + t.name + ": " + line + string.Concat(marks.Select(c => " +" + c.name)));
            PrintTree(w, t, line == null ? indent : indent + "  ", button != null ? button.GetComponentInChildren<Text>() : label, marks);
        }
    }

    static string Describe(Transform t)
    {
        var button = t.GetComponent<Button>();
        var image = t.GetComponent<Image>();
        var raw = t.GetComponent<RawImage>();
        var text = t.GetComponent<Text>();
        var input = t.GetComponent<InputField>();
        var parts = new List<string>();
        if (button != null) parts.Add("button" + (Label(button) == "" ? "" : " " + Quote(Label(button))) + (button.interactable ? "" : " (disabled)"));
        else if (text != null) parts.Add(Quote(text.text));
        if (input != null) parts.Add("input " + Quote(input.text));
        if (image != null) parts.Add("image " + Name(image.sprite) + (image.color.a == 0f ? " (clear)" : ""));
        if (raw != null) parts.Add("rawimage " + Name(raw.texture) + (raw.color.a == 0f ? " (clear)" : ""));
        return parts.Count == 0 ? null : string.Join(" ", parts);
    }

    static string Name(UnityEngine.Object o)
    {
        if (o == null) return "-";
        if (!string.IsNullOrEmpty(o.name)) return Path.GetFileName(o.name);
        return o is Sprite s ? "loaded " + s.rect.width + "x" + s.rect.height : o is Texture t ? "loaded " + t.width + "x" + t.height : "loaded";
    }

    static string Quote(string text)
    {
        return "\"" + text.Replace("\n", "\\n") + "\"";
    }
}
