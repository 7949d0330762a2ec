// The host example's typed commands: each stands in for a tap or a look at the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Parses one typed line and acts on live Unity objects by reflection: it calls a method, sets
    /// a field, or prints a value or the active scene's build index. A path's leading names resolve
    /// to a loaded Component type and one live instance of it (Find). Split tries ever longer
    /// dotted prefixes, so namespaced type names work. The names after the type are walked through
    /// fields or properties to the final member. Convert turns the single text argument into the
    /// needed type, Format turns values read back into text, and failures reach the caller as
    /// exceptions.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Runs one line; false ends the Player. wait is how long the frames run before the next line.
        /// </summary>
        public bool Execute(string line, out float wait)
        {
            wait = 0f;
            // At most three parts, so the third keeps its inner spaces: "set Type.Field hello
            // there" gives the value "hello there".
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return true;
            string rest = parts.Length > 2 ? parts[2] : null;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "wait":
                    wait = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    return true;
                case "call":
                    Call(parts[1], rest);
                    return true;
                case "set":
                    // A missing value sets an empty string rather than null.
                    Set(parts[1], rest ?? string.Empty);
                    return true;
                case "show":
                    // "show scene" prints the active scene's build index instead of resolving
                    // "scene" as a type.
                    Console.WriteLine(parts[1] == "scene" ? SceneManager.GetActiveScene().buildIndex.ToString() : Format(Get(parts[1])));
                    return true;
            }
            // Any unknown word prints the usage and keeps the Player running.
            Console.WriteLine("commands: call Type.Method [arg] | set Type.Field value | show Type.Field | show scene | wait seconds | quit");
            return true;
        }

        /// <summary>
        /// "Type" or "Type#N": the live component of that type (the Nth one, from 0).
        /// </summary>
        public static Component Find(string name)
        {
            int index = 0;
            int hash = name.IndexOf('#');
            if (hash >= 0)
            {
                index = int.Parse(name.Substring(hash + 1));
                name = name.Substring(0, hash);
            }
            // The first Component type in any loaded assembly whose full or short name matches is
            // taken; a full name tells apart two types that share a short name.
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
            if (type == null)
                throw new ArgumentException("no component type " + name);
            // Inactive objects are included but sorted after active ones, so with two active
            // instances and one inactive, "#2" reaches the inactive one.
            var live = UnityEngine.Object.FindObjectsOfType(type, true).Cast<Component>()
                .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
            if (index >= live.Count)
                throw new ArgumentException("no live " + name + (index > 0 ? "#" + index : string.Empty));
            return live[index];
        }

        /// <summary>
        /// "Type.Field.Field.Member": the object that holds Member (the component, or the value
        /// reached through its fields) and Member's name.
        /// </summary>
        static (object target, string member) Split(string path)
        {
            string[] names = path.Split('.');
            // For "A.B.C" this tries "A", then "A.B" as the type name; the first prefix naming a
            // live component wins, and the names after it are read as members.
            for (int i = 1; i < names.Length; i++)
            {
                Component component;
                try
                {
                    // A failure on a shorter prefix moves on to the next one; on the longest
                    // allowed prefix the exception reaches the caller.
                    component = Find(string.Join(".", names, 0, i));
                }
                catch (ArgumentException) when (i < names.Length - 1)
                {
                    continue;
                }
                object target = component;
                // Each middle name must be a field or property of the object reached so far.
                for (int j = i; j < names.Length - 1; j++)
                    target = Member(target, names[j]);
                return (target, names[names.Length - 1]);
            }
            // Reached when the path has no dot, since a type name and a member are both needed.
            throw new ArgumentException("no component in " + path);
        }

        static object Member(object target, string member)
        {
            // A field wins over a property of the same name; static members are found too.
            FieldInfo field = target.GetType().GetField(member, Members | BindingFlags.Static);
            if (field != null)
                return field.GetValue(target);
            PropertyInfo property = target.GetType().GetProperty(member, Members | BindingFlags.Static);
            if (property != null)
                return property.GetValue(target);
            throw new ArgumentException("no field " + member + " in " + target.GetType().Name);
        }

        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static void Call(string path, string arg)
        {
            // A "Type.Method" path naming a public static method needs no live component;
            // otherwise the target is the live instance reached by Split.
            var (target, member) = Static(path) ?? Split(path);
            int given = arg == null ? 0 : 1;
            // Parameters past the given one must be optional: they take their defaults.
            MethodInfo method = (target as Type ?? target.GetType()).GetMethods(Members | BindingFlags.Static)
                .Where(m => m.Name == member && m.GetParameters().Length >= given && m.GetParameters().Skip(given).All(p => p.IsOptional))
                .OrderBy(m => m.IsPublic ? 0 : 1).ThenBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null)
                throw new ArgumentException("no method " + path);
            // Only the first parameter gets the converted text; the rest take their declared
            // defaults.
            object[] values = method.GetParameters().Select((p, i) => i < given ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
            method.Invoke(method.IsStatic ? null : target, values);
        }

        /// <summary>
        /// "Type.Method" naming a static method of a component type: called without a live one
        /// (e.g. CustomAds.CustomADLaunch).
        /// </summary>
        static (object target, string member)? Static(string path)
        {
            string[] names = path.Split('.');
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == names[0] || t.Name == names[0]));
            // Null lets Call fall back to Split unless the path has exactly two names: a Component
            // type and a public static method of it.
            if (names.Length != 2 || type == null || type.GetMethod(names[1], BindingFlags.Public | BindingFlags.Static) == null)
                return null;
            return (type, names[1]);
        }

        static object Get(string path)
        {
            var (target, member) = Split(path);
            return Member(target, member);
        }

        static void Set(string path, string value)
        {
            var (target, member) = Split(path);
            // A UI element held in the field is changed in place, through its text or isOn, rather
            // than being replaced.
            object current = Get(path);
            if (current is InputField input)
                input.text = value;
            else if (current is Toggle toggle)
                toggle.isOn = bool.Parse(value);
            else if (current is Text text)
                text.text = value;
            else
            {
                // Any other value replaces the field itself, converted to the field's declared
                // type.
                FieldInfo field = target.GetType().GetField(member, Members | BindingFlags.Static);
                field.SetValue(target, Convert(value, field.FieldType));
            }
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value);
            // A GameObject or Transform argument is named by its live GameObject.
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                // The first GameObject with that name is used, whether it is active or not.
                GameObject named = UnityEngine.Object.FindObjectsOfType(typeof(GameObject), true).Cast<GameObject>().FirstOrDefault(g => g.name == value);
                if (named == null)
                    throw new ArgumentException("no live GameObject " + value);
                return type == typeof(Transform) ? named.transform : named;
            }
            // The invariant culture reads "1.5" as a float whatever the system's locale.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case Text text:
                    return text.text;
                case InputField input:
                    return input.text;
                case Toggle toggle:
                    return toggle.isOn.ToString();
                case GameObject gameObject:
                    return gameObject.activeSelf ? "active" : "inactive";
                // This case must stay after the UI cases, which are Components too; it reports
                // only the object's own activeSelf flag, not its parents'.
                case Component component:
                    return component.gameObject.activeSelf ? "active" : "inactive";
            }
            // Collections print each item, formatted the same way, joined by commas; strings are
            // excluded because they would enumerate as characters.
            if (value is System.Collections.IEnumerable list && !(value is string))
                return string.Join(", ", list.Cast<object>().Select(Format));
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
