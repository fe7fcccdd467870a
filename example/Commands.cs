/*
 * Runs one typed command line against the live scene objects through reflection. A dotted path
 * starts with Find on its first segment. Each later segment goes through Value, which indexes a
 * list by number or else finds a public member on the object's components or the object itself.
 * Owner then picks the component that declares that member, so the read, write or call lands on
 * the right instance. set turns text into the member's type through Parse, print dumps values
 * through Print, Row and Show, and click calls a method or an ICommand. Execute catches every
 * exception and logs it, so a bad line does not stop the caller's loop.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// The typed commands of the start, one a line: show, hide, set, click, print, wait, pause, resume,
/// quit. A path starts at an object's name and goes through members and list indexes.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Without NonPublic in these flags, private members cannot be found by a path, set or clicked.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// Print skips members declared on these engine and binding base types, so a dump lists only
    /// the game's own members.
    /// </summary>
    static readonly Type[] EngineBases = { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(BindableMonoBehaviour) };

    /// <summary>
    /// A missing object becomes an ArgumentException with its name, which Execute logs.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no object " + name);

    static MemberInfo Member(object owner, string name)
    {
        // Components are searched in GetComponents order, with Transform skipped and the
        // GameObject itself last. The first type that has the name wins, so a component member
        // hides a GameObject member of the same name.
        var members = owner is GameObject go ? go.GetComponents().Where(c => !(c is Transform)).Cast<object>().Append(go) : new[] { owner };
        foreach (var o in members)
        {
            // GetMember is not filtered by member kind, so a method name matches here too; this is
            // what lets Click find its target.
            var m = o.GetType().GetMember(name, Members).FirstOrDefault();
            if (m != null) return m;
        }
        throw new ArgumentException($"no member {name}");
    }

    /// <summary>
    /// Maps a member found on a GameObject back to the first component whose type declares it. When
    /// no component does, the member belongs to the GameObject, which is returned. Any
    /// non-GameObject owner is returned unchanged.
    /// </summary>
    static object Owner(object owner, MemberInfo member) =>
        owner is GameObject go ? go.GetComponents().FirstOrDefault(c => member.DeclaringType.IsInstanceOfType(c)) ?? owner : owner;

    static object Value(object owner, string name)
    {
        // A numeric segment on a list is an index: "Panel.Items.2" gives Items[2]. An index out of
        // range throws, and Execute logs it.
        if (owner is IList list && int.TryParse(name, out var index)) return list[index];
        var m = Member(owner, name);
        var o = Owner(owner, m);
        return m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o);
    }

    /// <summary>The value at "V.member.index...".</summary>
    public static object Resolve(string path)
    {
        // For example, "Panel.Items.0.Name" becomes Find("Panel"), then member Items, then element
        // 0, then member Name.
        var parts = path.Split('.');
        object current = Find(parts[0]);
        foreach (var part in parts.Skip(1)) current = Value(current, part);
        return current;
    }

    static (object owner, string last) Split(string path)
    {
        // A path with no dot gives -1 here, and Substring throws. So set on a bare object name
        // fails and is logged.
        var at = path.LastIndexOf('.');
        return (Resolve(path.Substring(0, at)), path.Substring(at + 1));
    }

    /// <summary>
    /// Strings pass through unchanged and enums are parsed by member name. Everything else goes
    /// through Convert.ChangeType with the invariant culture, so "1.5" always uses a dot.
    /// </summary>
    static object Parse(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Formats one value for a single log line: commands become a placeholder, objects show their
    /// name, a view id shows as Category/Name, and numbers use the invariant culture.
    /// </summary>
    static string Show(object value)
    {
        switch (value)
        {
            case null: return "null";
            case ICommand _: return "<command>";
            case GameObject go: return go.name;
            case Component c: return c.name;
            case UIViewId id: return id.Category + "/" + id.Name;
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            default: return value.ToString();
        }
    }

    /// <summary>
    /// One list row: null, strings and primitives print as themselves. Other items print as
    /// "Name=value" pairs for each public non-indexed property, with command properties left out.
    /// </summary>
    static string Row(object item) => item == null || item is string || item.GetType().IsPrimitive
        ? Show(item)
        : string.Join(", ", item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0 && !typeof(ICommand).IsAssignableFrom(p.PropertyType))
            .Select(p => p.Name + "=" + Show(p.GetValue(item))));

    static void Print(string label, object value)
    {
        if (value is IList list && !(value is string))
        {
            // A list is logged as its row count, then one indexed line per row.
            Debug.Log($"{label}: {list.Count} rows");
            for (var i = 0; i < list.Count; i++) Debug.Log($"  [{i}] {Row(list[i])}");
            return;
        }
        // Values with no useful members, such as enums, colors and commands, are logged on one
        // line.
        if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is ICommand || value is Color)
        {
            Debug.Log($"{label} = {Show(value)}");
            return;
        }
        // A GameObject is dumped one component at a time, with Transform skipped. A member holding
        // a list recurses with the label extended by the member name.
        var owners = value is GameObject go ? go.GetComponents().Where(c => !(c is Transform)).Cast<object>() : new[] { value };
        foreach (var o in owners)
        {
            foreach (var m in o.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => (m is PropertyInfo p && p.GetIndexParameters().Length == 0 || m is FieldInfo) && !EngineBases.Contains(m.DeclaringType)))
            {
                var v = m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o);
                if (v is IList) Print($"{label}.{m.Name}", v);
                else Debug.Log($"{label}.{m.Name} = {Show(v)}");
            }
        }
    }

    static void Click(string path, string[] args)
    {
        // A bare name presses the UIButton on that object.
        if (!path.Contains('.'))
        {
            Find(path).GetComponent<UIButton>().Click();
            return;
        }
        var (owner, last) = Split(path);
        var target = Owner(owner, Member(owner, last));
        // Looks for a public method with that name and exactly as many parameters as there are
        // arguments. Each argument is parsed into its parameter's type.
        var method = target.GetType().GetMethods(Members).FirstOrDefault(m => m.Name == last && m.GetParameters().Length == args.Length);
        if (method != null)
        {
            var parameters = method.GetParameters();
            method.Invoke(target, parameters.Select((p, i) => Parse(args[i], p.ParameterType)).ToArray());
            return;
        }
        ((ICommand)Value(owner, last)).Execute();
    }

    /// <summary>Runs one command line; false for quit.</summary>
    public static bool Execute(string line)
    {
        // A blank line splits to no words and is ignored, and the loop goes on.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "show": Find(words[1]).GetComponent<UIView>().Show(); break;
                case "hide": Find(words[1]).GetComponent<UIView>().Hide(); break;
                case "set":
                    var (owner, last) = Split(words[1]);
                    // The value is every word after the path, rejoined with single spaces, so runs
                    // of spaces collapse.
                    var text = string.Join(" ", words.Skip(2));
                    var member = Member(owner, last);
                    var o = Owner(owner, member);
                    if (member is PropertyInfo p) p.SetValue(o, Parse(text, p.PropertyType));
                    else ((FieldInfo)member).SetValue(o, Parse(text, ((FieldInfo)member).FieldType));
                    break;
                case "click": Click(words[1], words.Skip(2).ToArray()); break;
                case "print": Print(words[1], Resolve(words[1])); break;
                // The duration is parsed with the invariant culture.
                case "wait": PlayerLoop.Run(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "pause": PlayerLoop.Pause(true); break;
                case "resume": PlayerLoop.Pause(false); break;
                // Returning false is the only way a line ends the caller's loop.
                case "quit": return false;
                default: Debug.LogError("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Reflection calls wrap thrown errors in TargetInvocationException, so the inner
            // message is logged when there is one. A missing argument word throws
            // IndexOutOfRangeException and is logged the same way.
            Debug.LogError($"{line}: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}");
        }
        return true;
    }
}
