// The player's commands (one a line, see ../shared/player.md): each does what a person does on the
// screen, then frames run until no coroutine waits on a web request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Endgame;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Shell
    {
        readonly TextWriter output;
        public Shell(TextWriter output) { this.output = output; }

        /// <summary>Points the scripts' three service addresses at one server (base URL ending in "/").</summary>
        public static void UseServer(string url)
        {
            ServiceHelper.ServiceUrl = url + "api/Account/";
            ServiceHelper.SiteUrl = url;
            GoogleMapHelper.MapsUrl = url + "maps/api/";
        }

        /// <summary>Runs one command line; false once the program has ended.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2);
            string verb = words[0], rest = words.Length > 1 ? words[1] : string.Empty;
            string scene = Runtime.SceneName;
            try
            {
                switch (verb)
                {
                    case "": return true;
                    case "scene": Runtime.LoadScene(rest.Trim()); break;
                    case "set": Set(rest); break;
                    case "click": Click(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                    case "press": Press(rest.Trim()); break;
                    case "frames": Runtime.Frames(int.Parse(rest)); break;
                    case "show": output.Write(Show()); return true;
                    case "key": Runtime.HeldKey = (KeyCode)Enum.Parse(typeof(KeyCode), rest.Trim(), true); break;
                    case "gps": Gps(rest.Trim()); return true;
                    case "static": Static(rest); return true;
                    case "quit": return false;
                    default: output.WriteLine("unknown command: " + verb); return true;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
            }
            if (Runtime.Busy || verb != "frames") Runtime.Settle();
            if (Runtime.SceneName != scene || verb == "scene") output.WriteLine("scene " + Runtime.SceneName);
            if (Runtime.QuitRequested) { output.WriteLine("quit"); return false; }
            return true;
        }

        static object Script
        {
            get { return (object)Runtime.Scene ?? throw new InvalidOperationException("scene " + Runtime.SceneName + " has no script in these sources"); }
        }

        static object FieldOf(object target, string name)
        {
            FieldInfo f = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f == null) throw new ArgumentException("no field " + name);
            return f.GetValue(target);
        }

        void Set(string rest)
        {
            string[] parts = rest.Split(' ', 2);
            string text = parts.Length > 1 ? parts[1] : string.Empty;
            switch (FieldOf(Script, parts[0]))
            {
                case InputField field: field.text = text; break;
                case Text label: label.text = text; break;
                case Dropdown list:
                    if (int.TryParse(text, out int index)) list.value = index; else list.captionText.text = text;
                    break;
                default: throw new ArgumentException(parts[0] + " is not a field to type into");
            }
        }

        void Click(string[] words)
        {
            string[] args = words.Skip(1).ToArray();
            MethodInfo m = Script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == words[0] && x.GetParameters().Length >= args.Length);
            if (m == null) throw new ArgumentException("no method " + words[0]);
            object[] values = m.GetParameters().Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)
                : p.ParameterType.GetConstructor(Type.EmptyTypes)?.Invoke(null)).ToArray();
            m.Invoke(Script, values);
        }

        /// <summary>A path of fields, child indexes and fields of a child's scripts, ending at a button or a list item.</summary>
        void Press(string path)
        {
            object at = Script;
            foreach (string step in path.Split('/'))
            {
                GameObject go = at as GameObject ?? (at as Component)?.gameObject;
                if (at is ListView list && int.TryParse(step, out int item)) { list.Activate(item); return; }
                if (int.TryParse(step, out int child)) at = go.transform.GetChild(child).gameObject;
                else if (go != null && at is GameObject)
                    at = go.GetComponents<MonoBehaviour>().Select(s => s.GetType().GetField(step)?.GetValue(s)).FirstOrDefault(v => v != null)
                        ?? throw new ArgumentException("no field " + step);
                else at = FieldOf(at, step);
            }
            if (!(at is Button button)) throw new ArgumentException(path + " is not a button");
            // The button's onClick is invoked directly, whether or not the button is active or
            // interactable; in a Unity player, a click on an inactive or non-interactable Button
            // does nothing.
            button.onClick.Invoke();
        }

        void Gps(string rest)
        {
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Runtime.GpsOn = parts[0] != "off";
            if (Runtime.GpsOn)
            {
                Runtime.GpsLatitude = float.Parse(parts[0], CultureInfo.InvariantCulture);
                Runtime.GpsLongitude = float.Parse(parts[1], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>CLASS.FIELD[.MEMBER...] VALUE: sets a static, making the objects on the way where they are null.</summary>
        static void Static(string rest)
        {
            string[] parts = rest.Split(' ', 2);
            string[] names = parts[0].Split('.');
            string value = parts.Length > 1 ? parts[1] : string.Empty;
            Type type = Runtime.Scripts.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == names[0]) ?? throw new ArgumentException("no class " + names[0]);
            object target = null;
            for (int i = 1; i < names.Length; i++)
            {
                BindingFlags flags = (i == 1 ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public;
                FieldInfo field = type.GetField(names[i], flags);
                PropertyInfo property = field == null ? type.GetProperty(names[i], flags) ?? throw new ArgumentException("no member " + names[i]) : null;
                Type memberType = field?.FieldType ?? property.PropertyType;
                object current = field != null ? field.GetValue(target) : property.GetValue(target);
                if (i == names.Length - 1)
                    current = Convert.ChangeType(value, memberType, CultureInfo.InvariantCulture);
                else if (current == null)
                    current = Activator.CreateInstance(memberType);
                if (field != null) field.SetValue(target, current); else property.SetValue(target, current);
                target = current;
                type = memberType;
            }
        }

        /// <summary>What a person would read on the screen.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            MonoBehaviour script = Runtime.Scene;
            if (script == null) return "(scene " + Runtime.SceneName + " shows nothing here: its screen is outside this part)\n";
            foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object v = f.GetValue(script);
                string line = Describe(f.Name, v, true);
                if (line != null) sb.Append(line).Append('\n');
                if (v is GameObject go && line != null)
                    for (int i = 0; i < go.transform.childCount; i++) sb.Append("  ").Append(i).Append(": ").Append(Row(go.transform.GetChild(i).gameObject)).Append('\n');
                if (v is ListView list)
                    for (int i = 0; i < list.Items.Count; i++) sb.Append("  ").Append(i).Append(": ").Append(list.Items[i].Text.Replace("\n", " ")).Append('\n');
            }
            foreach (Component c in script.gameObject.GetComponents<Component>())
            {
                if (c is Renderer r) sb.Append("colour: ").Append(r.material.color).Append('\n');
                if (c is Light l) sb.Append("light colour: ").Append(l.color).Append('\n');
            }
            return sb.ToString();
        }

        static bool Hidden(Behaviour b) { return !b.enabled || !b.gameObject.activeSelf; }
        static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }

        static string Describe(string name, object v, bool top)
        {
            switch (v)
            {
                case InputField field: return name + " = " + Quote(field.text) + (Hidden(field) ? " (hidden)" : "");
                case Text text when text.text.Length > 0: return name + " = " + Quote(text.text) + (Hidden(text) ? " (hidden)" : "");
                case Dropdown list: return name + " = " + Quote(list.captionText.text) + " (value " + list.value + ")";
                case Image image when image.sprite != null || (top && Hidden(image)):
                    return name + ":" + (image.sprite != null ? " sprite " + image.sprite.name : "") + (Hidden(image) ? " hidden" : "");
                case Button button when top && !button.gameObject.activeSelf: return name + ": hidden";
                case Button button when button.gameObject.GetComponents<Image>().Any(i => i.sprite != null): return name + ": sprite " + button.image.sprite.name;
                case RawImage raw when raw.texture != null: return name + ": " + raw.texture.GetType().Name + " " + raw.texture.width + "x" + raw.texture.height;
                case ListView list: return name + ": " + list.Items.Count + " items";
                case GameObject go when go.GetComponents<Text>().Any(t => t.text.Length > 0): return Describe(name, go.GetComponent<Text>(), top);
                case GameObject go when top && (go.transform.childCount > 0 || IsPanel(name)): return name + ": " + (go.activeSelf ? "active" : "inactive");
                default: return null;
            }
        }

        static bool IsPanel(string name)
        {
            string n = name.ToLowerInvariant();
            return n.StartsWith("pan") || n.StartsWith("pnl") || n.Contains("panel") || n.Contains("scroll") || n.Contains("loading") || n.Contains("loader");
        }

        static string Row(GameObject row)
        {
            List<string> parts = new List<string>();
            foreach (MonoBehaviour s in row.GetComponents<MonoBehaviour>())
                foreach (FieldInfo f in s.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    string d = Describe(f.Name, f.GetValue(s), false);
                    if (d != null) parts.Add(d);
                }
            return string.Join("; ", parts);
        }
    }
}
