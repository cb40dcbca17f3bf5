/*
 * Drives the game from text. Run reads one command per line, and Execute sends each one to a
 * reflective member call, a button tap, simulated touches, a hierarchy dump or pause/resume, then
 * advances one engine frame. Everything a command prints goes through Print into a static buffer
 * that Execute resets first and returns last, so callbacks fired during that frame are part of the
 * same reply. Exceptions are caught and printed as "error:" lines, so the loop keeps going.
 * Objects are addressed by slash paths that Find and Match resolve over the depth-first walk in
 * All.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part at run time: loads scene 0, runs the frames and hands on the typed input,
/// one command a line (see README, "Start"). Paths name objects from a root ("Canvas/Menu");
/// "#n" is the n-th child; a path that starts at no root is looked for under every object.
/// </summary>
public class Host
{
    /// <summary>
    /// Used for every reflective lookup in Call, so private members and inherited public or
    /// protected statics are found as well as public instance ones.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Static so that static helpers such as Answer, called from compiled delegates, print into
    /// whichever command's buffer is current when they run.
    /// </summary>
    static StringBuilder output = new StringBuilder();

    /// <summary>
    /// Scenes.Register must come before LoadScene(0) so index 0 has a builder. One frame then runs
    /// before the first command is read.
    /// </summary>
    public static Host Start()
    {
        Scenes.Register();
        Engine.LoadScene(0);
        Engine.Frame();
        return new Host();
    }

    public void Run(TextReader input)
    {
        // Stops at end of input or at a line that reads "quit" once trimmed. In both cases the
        // pause below is still executed and printed.
        for (string line; (line = input.ReadLine()) != null && line.Trim() != "quit";)
            Console.Write(Execute(line));
        // Leaving the app: the phone takes the focus away and pauses it.
        Console.Write(Execute("pause"));
    }

    /// <summary>
    /// Runs one command, then one frame (but after "wait"), and returns what the command printed.
    /// </summary>
    public string Execute(string line)
    {
        // A fresh buffer per command keeps replies apart; callers get only this command's and this
        // frame's output.
        output = new StringBuilder();
        // Empty entries are dropped, so "tap  Canvas" gives the words "tap" and "Canvas", and a
        // blank line returns at once without running a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return string.Empty;
        // The whole remainder after the command word, so paths containing spaces survive: "show
        // Main Camera" gives rest "Main Camera".
        string rest = line.Trim().Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "call": Call(words[1], words.Skip(2).ToArray()); break;
                case "tap": Tap(rest); break;
                case "touch": Touch(words.Skip(1)); break;
                // Returns straight away because Engine.Frames has already advanced by the parsed
                // amount; the single Frame below is skipped for this command.
                case "wait": Engine.Frames(float.Parse(rest, CultureInfo.InvariantCulture)); return output.ToString();
                case "pause": Engine.SendApplicationPause(true); Engine.SendApplicationFocus(false); break;
                case "resume": Engine.SendApplicationPause(false); Engine.SendApplicationFocus(true); break;
                case "show": Show(Find(rest), 0); break;
                // Reached only when Execute is called directly, since Run stops before passing
                // "quit"; no frame runs.
                case "quit": return string.Empty;
                default: throw new Exception("unknown command " + words[0]);
            }
        }
        catch (Exception e)
        {
            // A failed command, including a missing word for "call", becomes an error line, and
            // the frame below still runs.
            Error(e);
        }
        try
        {
            // The frame runs even after a failed command, and its own exceptions are reported
            // separately, so one reply can hold two error lines.
            Engine.Frame();
        }
        catch (Exception e)
        {
            Error(e);
        }
        return output.ToString();
    }

    static void Print(string text)
    {
        output.AppendLine(text);
    }

    static void Error(Exception e)
    {
        // MethodInfo.Invoke wraps what the called method threw, so the inner exception is shown
        // instead of the wrapper.
        e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        // A plain Exception prints only its message ("error: no object at X"); other types keep
        // their name ("error: FormatException: ...").
        Print("error: " + (e.GetType() == typeof(Exception) ? string.Empty : e.GetType().Name + ": ") + e.Message);
    }

    /// <summary>
    /// Component.Method args: the method of the first such component in the scene (of the type's
    /// static "o" when it is no component, e.g. Database; none for a static method). Arguments are
    /// numbers, booleans, words (the last string takes the rest of the line) or object paths;
    /// callbacks print what they get. A field or property takes the argument, or prints its value.
    /// </summary>
    void Call(string member, string[] args)
    {
        // Splits at the last dot, so "A.B.Method" gives type "A.B" and member "Method". Without a
        // dot, dot is -1 and typeName is empty, so the lookup below fails with "no type".
        int dot = member.LastIndexOf('.');
        string typeName = member.Substring(0, Math.Max(dot, 0)), name = member.Substring(dot + 1);
        // Searches the distinct assemblies holding Game, GameObject and Button, and takes the
        // first type whose short or full name matches.
        Type type = new[] { typeof(Game), typeof(GameObject), typeof(Button) }.Select(a => a.Assembly).Distinct()
            .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == typeName || t.FullName == typeName) ?? throw new Exception("no type " + typeName);
        // A component type uses its first instance in All's depth-first order, inactive objects
        // included. Any other type uses its static field "o", and target stays null when there is
        // no such field.
        object target = typeof(Component).IsAssignableFrom(type)
            ? All().Select(t => t.GetComponent(type)).FirstOrDefault(c => c != null)
            : type.GetField("o", Members)?.GetValue(null);
        // The default reply when nothing binds; each failed Bind replaces it, so the last
        // overload's reason is the one thrown.
        Exception mismatch = new Exception("no " + member + " that takes " + args.Length + " arguments");
        // Overloads are tried in reflection order, and the first one whose parameters Bind accepts
        // is invoked. Generic definitions are skipped because they cannot be invoked without type
        // arguments.
        foreach (MethodInfo method in type.GetMethods(Members).Where(m => m.Name == name && !m.IsGenericMethodDefinition))
        {
            object[] values;
            try
            {
                values = Bind(method.GetParameters(), args);
            }
            catch (Exception e)
            {
                mismatch = e;
                continue;
            }
            // Static methods get a null target; an instance method with no target found throws
            // here, after binding succeeded.
            object result = method.Invoke(method.IsStatic ? null : target ?? throw new Exception("no " + typeName + " in the scene"), values);
            // An IEnumerator result runs as a coroutine: on the target if it is a MonoBehaviour,
            // else on the first MonoBehaviour of an active object. First throws when there is
            // none.
            if (result is IEnumerator routine)
                (target as MonoBehaviour ?? All().Where(Active).Select(t => t.GetComponent<MonoBehaviour>()).First(c => c != null)).StartCoroutine(routine);
            else if (method.ReturnType != typeof(void))
                Print(Format(result));
            return;
        }
        // Reached only when no method of that name binds; a field wins over a property of the same
        // name.
        FieldInfo field = type.GetField(name, Members);
        PropertyInfo property = field == null ? type.GetProperty(name, Members) : null;
        if (field == null && property == null)
            throw mismatch;
        object owner = (field?.IsStatic ?? property.GetMethod.IsStatic) ? null : target ?? throw new Exception("no " + typeName + " in the scene");
        // With no words the value is read and printed; otherwise the words are converted to the
        // member's type, a string taking them all.
        if (args.Length == 0)
            Print(Format(field != null ? field.GetValue(owner) : property.GetValue(owner)));
        else if (field != null)
            field.SetValue(owner, Convert(args, field.FieldType));
        else
            property.SetValue(owner, Convert(args, property.PropertyType));
    }

    /// <summary>
    /// Maps words onto parameters left to right. A delegate parameter takes no word and gets a
    /// printing Callback, a final string takes all remaining words, and missing words fall back to
    /// defaults. For (int a, string b) and "3 red apple", a = 3 and b = "red apple".
    /// </summary>
    static object[] Bind(ParameterInfo[] parameters, string[] args)
    {
        object[] values = new object[parameters.Length];
        int next = 0;
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (typeof(Delegate).IsAssignableFrom(type))
                values[i] = Callback(type);
            else if (next < args.Length)
            {
                bool rest = type == typeof(string) && i == parameters.Length - 1;
                values[i] = rest ? Convert(args.Skip(next).ToArray(), type) : Convert(args[next], type);
                next = rest ? args.Length : next + 1;
            }
            else if (parameters[i].HasDefaultValue)
                values[i] = parameters[i].DefaultValue;
            else
                throw new Exception("too few arguments");
        }
        // Leftover words reject this overload, so Call can try the next one.
        if (next < args.Length)
            throw new Exception("too many arguments");
        return values;
    }

    // A string takes all the words; any other type takes one.
    static object Convert(string[] args, Type type)
    {
        // Only a string may take several words; setting any other field or property with two or
        // more words throws "too many arguments".
        return type == typeof(string) ? string.Join(" ", args) : args.Length == 1 ? Convert(args[0], type) : throw new Exception("too many arguments");
    }

    /// <summary>
    /// Converts one word. Enums are parsed by name ignoring case, primitives with invariant
    /// culture, and anything else is taken as an object path resolved by Find and narrowed to
    /// GameObject, Transform or the requested component.
    /// </summary>
    static object Convert(string arg, Type type)
    {
        if (type == typeof(string))
            return arg;
        // "1" and "0" are decided here; other words go to bool.Parse, which accepts true/false in
        // any case and throws on anything else.
        if (type == typeof(bool))
            return arg == "1" || (arg != "0" && bool.Parse(arg));
        if (type.IsEnum)
            return Enum.Parse(type, arg, true);
        if (type.IsPrimitive)
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        // A path that does not resolve throws from Find, which makes Bind reject the overload.
        Transform found = Find(arg);
        if (type == typeof(GameObject))
            return found.gameObject;
        // Covers Transform itself and its base types such as Component or Object.
        if (type.IsInstanceOfType(found))
            return found;
        Component component = typeof(Component).IsAssignableFrom(type) ? found.GetComponent(type) : null;
        return component != null ? component : throw new Exception(arg + " has no " + type.Name);
    }

    // A delegate that prints the values it is called with, for the callbacks of a called method.
    static Delegate Callback(Type type)
    {
        ParameterExpression[] parameters = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
        Expression values = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
        return Expression.Lambda(type, Expression.Call(typeof(Host).GetMethod(nameof(Answer), BindingFlags.NonPublic | BindingFlags.Static), values), parameters).Compile();
    }

    static void Answer(object[] values)
    {
        // An Action<int, bool> called with 3 and true prints "callback 3, True".
        Print("callback " + string.Join(", ", values.Select(Format)));
    }

    /// <summary>
    /// The order of checks matters. Unity objects come first, strings are IConvertible and so print
    /// whole rather than as a character list, other enumerables print as bracket lists, and the
    /// game's own types print their public fields, recursively.
    /// </summary>
    static string Format(object value)
    {
        // Unity's overloaded != treats destroyed objects as null, so those print "null" instead of
        // failing on name.
        if (value is UnityEngine.Object unityObject)
            return unityObject != null ? unityObject.name : "null";
        if (value == null)
            return "null";
        if (value is IConvertible convertible)
            return convertible.ToString(CultureInfo.InvariantCulture);
        if (value is IEnumerable items)
            return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        // GetFields without flags returns public instance fields only; each value is formatted
        // recursively.
        if (value.GetType().Assembly == typeof(Game).Assembly)
            return "{" + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + "=" + Format(f.GetValue(value)))) + "}";
        return value.ToString();
    }

    /// <summary>
    /// Presses the object's button, as a touch on it does: not when it is hidden, not
    /// interactable, or under a canvas whose raycaster is off.
    /// </summary>
    void Tap(string path)
    {
        // The checks come in order, so the first reason a real touch would fail is the one
        // reported.
        Transform found = Find(path);
        Button button = found.GetComponent<Button>();
        if (button == null)
            throw new Exception(path + " has no Button");
        if (!Active(found))
            throw new Exception(path + " is inactive");
        if (!button.interactable)
            throw new Exception(path + " is not interactable");
        // Walks from the object itself up to its root; any disabled GraphicRaycaster on the way
        // blocks the tap.
        for (Transform parent = found; parent != null; parent = parent.parent)
            if (parent.GetComponent<GraphicRaycaster>() != null && !parent.GetComponent<GraphicRaycaster>().enabled)
                throw new Exception(path + " takes no touches now (the raycaster is off)");
        // Calls the listeners directly; no pointer events are simulated.
        button.onClick.Invoke();
    }

    /// <summary>
    /// One frame a group of fingers "x,y;x,y" (screen pixels, origin bottom left); the picture's
    /// pointer down comes before the first frame, pointer up after the last one.
    /// </summary>
    void Touch(IEnumerable<string> groups)
    {
        // When Inpute.o is null, touches are still set each frame, but OnDown and OnUp are not
        // called.
        Inpute input = Inpute.o;
        bool first = true;
        foreach (string group in groups)
        {
            // Each group such as "100,200;300,400" becomes the points (100,200) and (300,400); a
            // point without a comma throws.
            Engine.SetTouches(group.Split(';').Select(p => p.Split(',')).Select(p => new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToArray());
            if (first && input != null)
                input.OnDown();
            first = false;
            // One frame per group, so "touch 10,10 20,20" runs two frames with the finger moving
            // between them.
            Engine.Frame();
        }
        if (input != null)
            input.OnUp();
        // Called with an empty point list after OnUp, once all groups have run.
        Engine.SetTouches();
    }

    /// <summary>
    /// Prints the object indented two spaces per depth, followed by its components' state, then
    /// recurses over its children in index order.
    /// </summary>
    void Show(Transform node, int depth)
    {
        // Uses activeSelf, so a child of an inactive parent shows no "(inactive)" mark of its own.
        StringBuilder line = new StringBuilder(new string(' ', 2 * depth) + node.name + (node.gameObject.activeSelf ? string.Empty : " (inactive)"));
        Text text = node.GetComponent<Text>();
        if (text != null)
            line.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"");
        Image image = node.GetComponent<Image>();
        if (image != null)
            line.Append((image.enabled ? " image" : " image(disabled)") + " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + " color=" + Hex(image.color)
                + " sprite=" + (image.sprite == null ? "none" : image.sprite.name.Length > 0 ? image.sprite.name : image.sprite.texture.width + "x" + image.sprite.texture.height));
        InputField field = node.GetComponent<InputField>();
        if (field != null)
            line.Append(" input=\"" + field.text + "\"");
        Slider slider = node.GetComponent<Slider>();
        if (slider != null)
            line.Append(" value=" + slider.value.ToString(CultureInfo.InvariantCulture));
        Button button = node.GetComponent<Button>();
        if (button != null && !button.interactable)
            line.Append(" (not interactable)");
        Print(line.ToString());
        for (int i = 0; i < node.childCount; i++)
            Show(node.GetChild(i), depth + 1);
    }

    /// <summary>
    /// Each RGBA channel is clamped, scaled to 0..255, rounded and printed as two hex digits. (1,
    /// 0.5, 0, 1) gives #FF8000FF, because 127.5 rounds to even, which is 128 or 0x80.
    /// </summary>
    static string Hex(Color c)
    {
        return "#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2")));
    }

    /// <summary>
    /// True only if the object and every ancestor have activeSelf set.
    /// </summary>
    static bool Active(Transform node)
    {
        for (; node != null; node = node.parent)
            if (!node.gameObject.activeSelf)
                return false;
        return true;
    }

    static IEnumerable<Transform> Children(Transform node)
    {
        return Enumerable.Range(0, node.childCount).Select(node.GetChild);
    }

    static IEnumerable<Transform> Roots()
    {
        // Null entries in Engine.Roots are skipped.
        return Engine.Roots.Where(root => root != null).Select(root => root.transform);
    }

    // Every object, depth first from the roots, active or not.
    static IEnumerable<Transform> All()
    {
        // Roots are pushed reversed and children from last to first, so pops come in pre-order:
        // root 0, its child 0 and that child's subtree, and so on.
        Stack<Transform> stack = new Stack<Transform>(Roots().Reverse());
        while (stack.Count > 0)
        {
            Transform node = stack.Pop();
            yield return node;
            for (int i = node.childCount - 1; i >= 0; i--)
                stack.Push(node.GetChild(i));
        }
    }

    /// <summary>
    /// Tries the path from the roots first; failing that, it starts from the children of each
    /// object in depth-first order. So "Menu/TopBar" is found under "Canvas", and "Content" returns
    /// the first Content in the walk.
    /// </summary>
    public static Transform Find(string path)
    {
        string[] names = path.Split('/');
        return Match(Roots(), names, 0) ?? All().Select(node => Match(Children(node), names, 0)).FirstOrDefault(found => found != null)
            ?? throw new Exception("no object at " + path);
    }

    /// <summary>
    /// Backtracks: when a matching node's subtree lacks the rest of the path, the next sibling with
    /// the same name is tried. "#n" matches the node at position n in this list, so "Canvas/#0" is
    /// Canvas's first child.
    /// </summary>
    static Transform Match(IEnumerable<Transform> nodes, string[] names, int index)
    {
        // The list fixes positions, so "#n" indices count over all siblings, not just the matching
        // ones.
        List<Transform> list = nodes.ToList();
        IEnumerable<Transform> matches = names[index].StartsWith("#")
            ? list.Where((node, i) => "#" + i == names[index])
            : list.Where(node => node.name == names[index]);
        foreach (Transform node in matches)
        {
            Transform found = index == names.Length - 1 ? node : Match(Children(node), names, index + 1);
            if (found != null)
                return found;
        }
        return null;
    }
}
