// The start: the engine's part and no more. It builds the scene, runs frames, and reads a player's clicks
// and keys as commands from standard input, one a line, until its end (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameObject main = Scene.Build();
        EngineLoop.Frame(Time.fixedDeltaTime);
        string line;
        while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            try { Run(main, w[0], w.Length > 1 ? w[1] : ""); }
            catch (Exception e) { Console.WriteLine("Exception: " + e); }
        }
        EngineLoop.Quit();
    }

    public static void Run(GameObject main, string command, string rest)
    {
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "click":
                // The visible button that carries the method (on the object named, or anywhere) is pressed, with the
                // panel change it makes; else the method is sent.
                string method = args[args.Length - 1];
                GameObject target = args.Length > 1 ? EngineLoop.Scene.First(g => g.activeInHierarchy && g.name == string.Join(" ", args.Take(args.Length - 1))) : main;
                UIButton button = (args.Length > 1 ? target.GetComponentsInChildren<UIButton>(false) : EngineLoop.Scene.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<UIButton>()))
                    .FirstOrDefault(b => b != null && !b.IsHidden && b.method == method);
                if (button != null) button.Press();
                else target.SendMessage(method, null, SendMessageOptions.RequireReceiver);
                EngineLoop.Frame(Time.fixedDeltaTime);
                break;
            case "press":
                EngineLoop.Press(rest);
                EngineLoop.Frame(Time.fixedDeltaTime);
                break;
            case "set":
                string name = rest.Substring(0, rest.LastIndexOf(' '));
                float value = float.Parse(args[args.Length - 1], CultureInfo.InvariantCulture);
                GameObject control = EngineLoop.Scene.First(g => g.activeInHierarchy && g.name == name);
                UIStateToggleBtn toggle = control.GetComponent<UIStateToggleBtn>();
                UISlider slider = control.GetComponent<UISlider>();
                if (toggle != null) toggle.SetToggleState((int)value);
                if (toggle != null && toggle.method != "") toggle.Send();
                if (slider != null) slider.Value = value;
                if (toggle != null || slider != null) EngineLoop.Frame(Time.fixedDeltaTime);
                else
                {
                    // A drag box: held VALUE away from its rest for a frame, then let go.
                    UIButton box = control.GetComponent<UIButton>();
                    box.transform.localPosition = new Vector3(0, value, 0);
                    box.IsDragging = true;
                    EngineLoop.Frame(Time.fixedDeltaTime);
                    box.IsDragging = false;
                    box.transform.localPosition = Vector3.zero;
                    EngineLoop.Frame(Time.fixedDeltaTime);
                }
                break;
            case "drag":
                EngineLoop.Move("Mouse X", float.Parse(args[0], CultureInfo.InvariantCulture));
                EngineLoop.Move("Mouse Y", float.Parse(args[1], CultureInfo.InvariantCulture));
                EngineLoop.Frame(Time.fixedDeltaTime);
                break;
            case "scroll":
                EngineLoop.Move("Mouse ScrollWheel", float.Parse(rest, CultureInfo.InvariantCulture));
                EngineLoop.Frame(Time.fixedDeltaTime);
                break;
            case "wait":
                EngineLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "show":
                foreach (string text in Show()) Console.WriteLine(text);
                break;
            case "get":
                Console.WriteLine(rest + " = " + Format(Get(main, rest)));
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    // Every active text widget, in scene order, as "name: text".
    public static string[] Show()
    {
        return EngineLoop.Scene.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<SpriteRoot>())
            .Where(w => !w.IsHidden)
            .Select(w => w is SpriteText t ? (w.name, t.Text) : w is UIButton b ? (w.name, b.Text) : (w.name, ""))
            .Where(p => p.Item2 != "")
            .Select(p => p.Item1 + ": " + p.Item2).ToArray();
    }

    // A value reached by a path of fields and properties: a type of the game (its statics) or a component of the
    // UIFunctions object first, then members and [index]es, e.g. GameDataManager.turnNumber or UIFunctions.database.rnRenderOrder[2].
    public static object Get(GameObject main, string path)
    {
        string[] parts = path.Split('.');
        Type type = typeof(UIFunctions).Assembly.GetType(parts[0]);
        object o = main.GetComponent(type);
        foreach (string part in parts.Skip(1))
        {
            string member = part.Split('[')[0];
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            Type t = o?.GetType() ?? type;
            MemberInfo m = t.GetField(member, all) ?? (MemberInfo)t.GetProperty(member, all);
            o = m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);
            foreach (string index in part.Split('[').Skip(1)) o = ((Array)o).GetValue(int.Parse(index.TrimEnd(']')));
            type = o?.GetType();
        }
        return o;
    }

    static string Format(object o)
    {
        if (o is Array a) return "[" + string.Join(", ", a.Cast<object>().Select(Format)) + "]";
        if (o is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
        return o?.ToString() ?? "null";
    }
}
