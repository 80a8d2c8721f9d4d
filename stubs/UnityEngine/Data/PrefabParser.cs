// Part of the UnityEngine stand-in: builds prefab templates from the plain-text prefab files under
// Assets/ (loaded through UnityEditor.AssetDatabase). The template is made with
// GameObject.CreateAsset, so it stays outside every scene and never comes to life; Instantiate
// makes live copies of it.
//
// Prefab text format:
//   - One line an object; two spaces of indentation a level of the hierarchy. The first object
//     line is the root; blank lines and lines starting with '#' are skipped.
//   - A line is `Name: Item, Item, ...` (or just `Name`). An item is a component's simple type
//     name (or its full name when the simple one is ambiguous), optionally followed by
//     `(field=value; field=value)`. The word `inactive` as the first item makes the object
//     inactive. Types are looked up across all loaded assemblies (the program's own, UnityEngine,
//     UnityEngine.UI, GameFramework...). `Transform` and `RectTransform` items set values on the
//     object's own transform instead of adding one.
//   - Values go to public fields/properties or [SerializeField] fields (base classes included,
//     name matched exactly, else ignoring case) and are parsed by the member's type: string (without
//     ',', ';' or ')'), int, float, bool, enum (by name), Vector2 `x,y`, Color `#RRGGBB` or `#RRGGBBAA`.
//     A member of a component type takes the name of an object of the prefab (the first of that name, on any
//     line) and gets that object's component of the type, e.g. `Toggle(group=TabGroup)`.
//   - When any item is a UI component (UnityEngine.UI / UnityEngine.EventSystems types, Canvas,
//     CanvasGroup, RectTransform) every object of the prefab gets a RectTransform.
//
// Example:
//   # login form
//   LoginForm: LoginForm
//     LoginBtn: Image, Button
//       Text: Text(text=Login.Button; fontSize=14)
//     Row: inactive, Image(color=#FFFFFF80)
//     TabGroup: ToggleGroup
//     TabTog: Toggle(isOn=true; group=TabGroup)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class PrefabParser
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        private sealed class Line
        {
            public int Number;
            public int Depth;
            public string Name;
            public bool Inactive;
            public List<(Type type, string values)> Items = new List<(Type, string)>();
        }

        /// <summary>Builds the template hierarchy described by <paramref name="text"/>; <paramref name="source"/> names it in errors.</summary>
        public static GameObject Parse(string text, string source)
        {
            var lines = new List<Line>();
            bool ui = false;
            string[] rows = text.Replace("\r", string.Empty).Split('\n');
            for (int i = 0; i < rows.Length; i++)
            {
                string row = rows[i].TrimEnd();
                string trimmed = row.TrimStart(' ');
                if (trimmed.Length == 0 || trimmed[0] == '#')
                {
                    continue;
                }
                var line = new Line { Number = i + 1, Depth = (row.Length - trimmed.Length) / 2 };
                int colon = trimmed.IndexOf(':');
                line.Name = (colon < 0 ? trimmed : trimmed.Substring(0, colon)).Trim();
                var items = colon < 0 ? new List<string>() : Split(trimmed.Substring(colon + 1), ',');
                for (int k = 0; k < items.Count; k++)
                {
                    string item = items[k].Trim();
                    if (item.Length == 0)
                    {
                        continue;
                    }
                    if (k == 0 && item == "inactive")
                    {
                        line.Inactive = true;
                        continue;
                    }
                    int paren = item.IndexOf('(');
                    string typeName = (paren < 0 ? item : item.Substring(0, paren)).Trim();
                    string values = paren < 0 ? null : item.Substring(paren + 1, item.LastIndexOf(')') - paren - 1);
                    var type = FindType(typeName) ?? throw Error(source, line.Number, "unknown component type '" + typeName + "'");
                    ui |= IsUi(type);
                    line.Items.Add((type, values));
                }
                lines.Add(line);
            }
            if (lines.Count == 0)
            {
                throw Error(source, 0, "no objects");
            }

            GameObject root = null;
            var parents = new List<GameObject>();
            var objects = new List<GameObject>();
            var references = new List<(Component component, MemberInfo member, string name, int number)>();
            foreach (var line in lines)
            {
                var go = GameObject.CreateAsset(line.Name);
                if (root == null)
                {
                    root = go;
                }
                else
                {
                    if (line.Depth < 1 || line.Depth > parents.Count)
                    {
                        throw Error(source, line.Number, "bad indentation");
                    }
                    go.transform.SetParent(parents[line.Depth - 1].transform, false);
                }
                parents.RemoveRange(Math.Min(line.Depth, parents.Count), parents.Count - Math.Min(line.Depth, parents.Count));
                parents.Add(go);
                objects.Add(go);
                if (ui)
                {
                    go.AddComponent(typeof(RectTransform));
                }
                foreach (var (type, values) in line.Items)
                {
                    var component = go.AddComponent(type);
                    if (component == null)
                    {
                        throw Error(source, line.Number, "cannot add " + type.Name);
                    }
                    if (values != null)
                    {
                        Assign(component, values, source, line.Number, references);
                    }
                }
                if (line.Inactive)
                {
                    go.SetActive(false);
                }
            }
            foreach (var (component, member, name, number) in references)
            {
                var type = MemberType(member);
                SetValue(member, component, objects.Find(go => go.name == name)?.GetComponent(type) ??
                                            throw Error(source, number, "no object '" + name + "' with a " + type.Name));
            }
            return root;
        }

        private static bool IsUi(Type type) =>
            type.Namespace == "UnityEngine.UI" || type.Namespace == "UnityEngine.EventSystems" ||
            type == typeof(RectTransform) || type.Name == "Canvas" || type.Name == "CanvasGroup";

        private static void Assign(Component component, string values, string source, int number,
                                   List<(Component, MemberInfo, string, int)> references)
        {
            foreach (string assignment in Split(values, ';'))
            {
                if (assignment.Trim().Length == 0)
                {
                    continue;
                }
                int eq = assignment.IndexOf('=');
                if (eq < 0)
                {
                    throw Error(source, number, "expected field=value in '" + assignment.Trim() + "'");
                }
                string name = assignment.Substring(0, eq).Trim();
                string raw = assignment.Substring(eq + 1).Trim();
                var member = FindMember(component.GetType(), name) ??
                             throw Error(source, number, component.GetType().Name + " has no settable field '" + name + "'");
                if (typeof(Component).IsAssignableFrom(MemberType(member)))
                {
                    // An object named here may come on a later line: set once all are made.
                    references.Add((component, member, raw, number));
                    continue;
                }
                try
                {
                    SetValue(member, component, Convert(raw, MemberType(member)));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    throw Error(source, number, name + ": " + e.Message);
                }
            }
        }

        private static Type MemberType(MemberInfo member) =>
            member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;

        private static void SetValue(MemberInfo member, Component component, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(component, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(component, value);
            }
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (string.Equals(field.Name, name, comparison) && !field.IsInitOnly &&
                            (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                        {
                            return field;
                        }
                    }
                    var property = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly |
                                                       (comparison == StringComparison.Ordinal ? 0 : BindingFlags.IgnoreCase));
                    if (property != null && property.SetMethod != null && property.SetMethod.IsPublic)
                    {
                        return property;
                    }
                }
            }
            return null;
        }

        private static object Convert(string raw, Type type)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                return raw;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, raw, true);
            }
            if (type == typeof(Vector2))
            {
                var parts = raw.Split(',');
                return new Vector2(float.Parse(parts[0], inv), float.Parse(parts[1], inv));
            }
            if (type == typeof(Color))
            {
                if (!ColorUtility.TryParseHtmlString(raw, out var color))
                {
                    throw new FormatException("'" + raw + "' is not a #RRGGBBAA colour");
                }
                return color;
            }
            return System.Convert.ChangeType(raw, type, inv);
        }

        /// <summary>Splits at <paramref name="separator"/> outside parentheses.</summary>
        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        /// <summary>The component type with this simple (or full) name in any loaded assembly.</summary>
        private static Type FindType(string name)
        {
            if (Types.TryGetValue(name, out var found))
            {
                return found;
            }
            var matches = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (var type in types)
                {
                    if (type != null && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) &&
                        (type.Name == name || type.FullName == name))
                    {
                        matches.Add(type);
                    }
                }
            }
            if (matches.Count > 1)
            {
                throw new InvalidDataException("Prefab component type '" + name + "' is ambiguous: " +
                                               string.Join(", ", matches.ConvertAll(t => t.FullName)));
            }
            found = matches.Count == 1 ? matches[0] : null;
            if (found != null)
            {
                Types[name] = found;
            }
            return found;
        }

        private static InvalidDataException Error(string source, int line, string message) =>
            new InvalidDataException("Prefab " + source + (line > 0 ? ":" + line : string.Empty) + ": " + message);
    }
}
