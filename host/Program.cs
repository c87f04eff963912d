/*
 * Drives the game from standard input: Main reads option pairs, boots the scene with
 * SceneBuilder.Boot, then passes each nonblank line to Commands.Run until input ends or the game
 * asks to quit. Run turns a line into one action on the live scene: a reflective call, a simulated
 * press, a field change or an input setting. It then advances one frame so the game reacts. Errors
 * are printed and the loop continues.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host example: starts the game on the engine stand-in, then reads commands from standard input, one a line
/// (send, tap, drag, toggle, scroll, key, net, wait, screen), and quits as Unity does at the end of input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var platform = NorvitiaPlatform.PlatformType.GooglePlay;
        string data = Application.persistentDataPath, content = null;
        // Options come in name/value pairs; the i + 1 bound means a trailing name with no value is
        // ignored rather than read past the end.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--platform": platform = (NorvitiaPlatform.PlatformType)Enum.Parse(typeof(NorvitiaPlatform.PlatformType), args[i + 1], true); break;
                case "--data": data = Path.GetFullPath(args[i + 1]); break;
                case "--content": content = args[i + 1]; break;
                // Any other name prints the usage line and exits with code 2 before the game is
                // booted.
                default: Console.Error.WriteLine("usage: host [--platform NAME] [--data DIR] [--content URL]"); return 2;
            }
        }
        EngineHost.Echo = true;
        SceneBuilder.Boot(data, platform, content);
        string line;
        // QuitRequested is checked before each read, so a command that makes the game quit ends
        // the loop without waiting for more input.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            // Reflection can wrap the game's exception in a TargetInvocationException; the inner
            // one is unwrapped so its own message is shown.
            try { Commands.Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message); }
        }
        EngineHost.Quit();
        return 0;
    }
}

/// <summary>The host's commands; the tests use them too.</summary>
public static class Commands
{
    public static void Run(string line)
    {
        // Empty entries are dropped, so 'tap  Btn' with two spaces still gives two words; a
        // command with too few words throws IndexOutOfRangeException, which Main reports.
        var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "send": Send(Find(w[1]), w[2], w.Skip(3).ToArray()); break;
            case "tap": Tap(Item(w[1])); break;
            case "drag": Drag(Item(w[1]), Number(w[2]), Number(w[3])); break;
            // toggle Component.field flips IsOn before sending, so the handler reads the new
            // state; the message is the one SceneBuilder.ToggleMessages maps to the field name, or
            // ClickedCheckbox when none is mapped.
            case "toggle":
                {
                    var (owner, field) = Field(w[1]);
                    var toggle = (tk2dUIToggleControl)field.GetValue(owner);
                    toggle.IsOn = !toggle.IsOn;
                    EngineHost.Send(owner, SceneBuilder.ToggleMessages.TryGetValue(field.Name, out var m) ? m : "ClickedCheckbox");
                    break;
                }
            case "scroll":
                {
                    var (owner, field) = Field(w[1]);
                    ((tk2dUIScrollbar)field.GetValue(owner)).Value = Number(w[2]);
                    break;
                }
            case "key": Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
            case "net": Application.internetReachability = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), w[1], true); break;
            // wait and screen return early: wait runs its own frames (wait 1 runs about 30 frames
            // of 1/30 s), and screen only reads, so neither gets the extra frame below.
            case "wait": EngineHost.Run(Number(w[1])); return;
            case "screen": Console.Write(Screen()); return;
            default: throw new ArgumentException("unknown command: " + w[0]);
        }
        // Every other command is followed by one frame, so Start, Update, timers, coroutines and
        // queued destroys react before the next command.
        EngineHost.Frame();
    }

    /// <summary>
    /// Press, click and release in that order, all within one frame.
    /// </summary>
    public static void Tap(tk2dUIItem item)
    {
        item.SimulateDown();
        item.SimulateClick();
        item.SimulateRelease();
    }

    /// <summary>
    /// The pointer moves by (dx, dy) from where it is, between press and release.
    /// </summary>
    public static void Drag(tk2dUIItem item, float dx, float dy)
    {
        item.SimulateDown();
        Input.mousePosition = Input.mousePosition + new Vector3(dx, dy, 0);
        item.SimulateRelease();
    }

    /// <summary>What a player would see: the panels showing, the message box, the active texts and sprites.</summary>
    public static string Screen()
    {
        var live = EngineHost.Objects.Where(g => g.activeInHierarchy).ToList();
        var text = new System.Text.StringBuilder();
        foreach (var p in AllComponents<NorvitiaPanel>().Where(p => p.IsActive)) text.AppendLine("panel " + p.GetType().Name);
        foreach (var t in live.SelectMany(g => g.GetComponents<tk2dTextMesh>()).Where(t => t.text.Length > 0))
            text.AppendLine("text " + t.name + ": " + t.text.Replace("\n", "\\n"));
        // Sprites with no current sprite name are skipped, except objects named SpriteOverlay...,
        // which are listed even when empty.
        foreach (var s in live.SelectMany(g => g.GetComponents<tk2dBaseSprite>()).Where(s => s.CurrentSprite.name.Length > 0 || s.name.StartsWith("SpriteOverlay")))
            text.AppendLine("sprite " + s.name + ": " + s.CurrentSprite.name);
        foreach (var b in live.SelectMany(g => g.GetComponents<tk2dUIScrollbar>())) text.AppendLine("bar " + b.name + ": " + b.Value);
        var bg = SceneMain.Instance.ScDataBackground.inst.materialInsts[0].mainTexture;
        if (bg != null) text.AppendLine("background " + bg.name + " " + bg.width + "x" + bg.height);
        return text.ToString();
    }

    static T[] AllComponents<T>() { return EngineHost.Objects.SelectMany(g => g.GetComponents<T>()).ToArray(); }

    /// <summary>A component by its type name (active or not), or a GameObject's component by the object's name.</summary>
    public static Component Find(string name)
    {
        // Active objects sort first; the sort is stable, so within each group scene order stays
        // and the first match wins.
        var all = AllComponents<Component>().OrderByDescending(c => c.gameObject.activeInHierarchy).ToList();
        // When a component type and an object share a name, the type wins.
        return all.FirstOrDefault(c => c.GetType().Name == name) ?? all.FirstOrDefault(c => c is MonoBehaviour && c.gameObject.name == name)
            ?? throw new ArgumentException("no component " + name);
    }

    public static tk2dUIItem Item(string gameObjectName)
    {
        // Of several objects with this name an active one is preferred; the item may sit on the
        // object or any descendant.
        var go = EngineHost.Objects.Where(g => g.name == gameObjectName).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault()
            ?? throw new ArgumentException("no object " + gameObjectName);
        return go.GetComponentInChildren<tk2dUIItem>() ?? throw new ArgumentException(gameObjectName + " has no tk2dUIItem");
    }

    static (Component, FieldInfo) Field(string componentDotField)
    {
        var parts = componentDotField.Split('.');
        var owner = Find(parts[0]);
        return (owner, owner.GetType().GetField(parts[1]) ?? throw new ArgumentException("no field " + componentDotField));
    }

    /// <summary>The methods that grant a purchase: only the store's answer reaches them.</summary>
    static readonly string[] Granting = { "BuyBehaviour.PurchaseWasSuccessful", "BuyBehaviour.PurchasedPack" };

    /// <summary>Calls a method by name, as a tk2dUIItem's message or the engine would; the words become its
    /// parameters (optional ones left out take their defaults).</summary>
    public static void Send(Component target, string method, params string[] args)
    {
        if (Granting.Contains(target.GetType().Name + "." + method))
            throw new ArgumentException(method + " grants a purchase: only the store's answer calls it");
        args = args ?? new string[0];
        // The search climbs from the runtime type to its bases; the most derived type declaring a
        // fitting method wins.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            // A method fits when it has at least as many parameters as words and every parameter
            // past them is optional; the fewest parameters wins, e.g. with one word M(int) beats
            // M(int, bool = false).
            var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(x => x.Name == method && x.GetParameters().Length >= args.Length && x.GetParameters().Skip(args.Length).All(p => p.IsOptional))
                .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) continue;
            // Missing trailing arguments take their declared defaults, so the call always has the
            // full parameter count.
            object[] values = m.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            EngineHost.Send(target, method, values);
            return;
        }
        throw new ArgumentException("no method " + method + " on " + target.GetType().Name);
    }

    /// <summary>An array from comma-separated words; a plain object (a gesture, a clip) made anew, named after the word.</summary>
    static object Convert(string word, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, word, true);
        if (type == typeof(string)) return word;
        if (type.IsArray)
        {
            // Each comma-separated part converts by element type, e.g. '1,2,3' for int[] gives {1,
            // 2, 3}.
            var parts = word.Split(',');
            var array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) array.SetValue(Convert(parts[i], type.GetElementType()), i);
            return array;
        }
        // Non-primitive types with a public parameterless constructor are created, not parsed; a
        // Unity Object also takes the word as its name.
        if (!type.IsPrimitive && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var made = Activator.CreateInstance(type);
            if (made is UnityEngine.Object o) o.name = word;
            return made;
        }
        // Invariant culture, so '0.5' reads as one half in every locale.
        return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }
}
