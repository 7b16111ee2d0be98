// Stand-in for the Unity engine written for this project: reads a view file (a prefab in text) into an asset hierarchy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineHost
{
    internal static class Views
    {
        private static Dictionary<string, List<Type>> types;
        private static int assemblyCount;

        private sealed class Reference
        {
            public int line;
            public Transform node;
            public Component owner;
            public MemberInfo member;
            public string path;
        }

        internal static GameObject Load(string file)
        {
            string[] lines = File.ReadAllLines(file);
            List<Transform> levels = new List<Transform>();
            List<Reference> references = new List<Reference>();
            GameObject root = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string raw = lines[i].TrimEnd();
                if (raw.Trim().Length == 0)
                {
                    continue;
                }
                int line = i + 1;
                int indent = raw.Length - raw.TrimStart(' ').Length;
                int level = indent / 2;
                if (indent % 2 != 0 || (root == null ? level != 0 : level < 1 || level > levels.Count))
                {
                    throw Error(file, line, "bad indent");
                }
                string body = raw.Substring(indent);
                string fields = null;
                string components = null;
                int bar = body.IndexOf(" |", StringComparison.Ordinal);
                if (bar >= 0)
                {
                    fields = body.Substring(bar + 2);
                    body = body.Substring(0, bar);
                }
                int colon = body.IndexOf(" :", StringComparison.Ordinal);
                if (colon >= 0)
                {
                    components = body.Substring(colon + 2);
                    body = body.Substring(0, colon);
                }
                if (body.Length == 0 || body.StartsWith(":") || body.StartsWith("|"))
                {
                    throw Error(file, line, "missing node name");
                }
                GameObject go = new GameObject(body, true);
                if (root == null)
                {
                    root = go;
                    go.isAsset = true;
                }
                else
                {
                    Transform parent = levels[level - 1];
                    go.transform.m_Parent = parent;
                    parent.children.Add(go.transform);
                }
                levels.RemoveRange(level, levels.Count - level);
                levels.Add(go.transform);

                List<Component> listed = new List<Component>();
                foreach (string typeName in (components ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (typeName != "RectTransform" && typeName != "Transform")
                    {
                        listed.Add(go.AddRaw(FindType(file, line, typeName)));
                    }
                }
                listed.Add(go.transform);
                foreach (KeyValuePair<string, string> pair in ParseFields(file, line, fields ?? ""))
                {
                    if (pair.Key == "active")
                    {
                        go.m_Active = ParseValue(file, line, typeof(bool), pair.Value, pair.Key) is true;
                        continue;
                    }
                    Component owner = null;
                    MemberInfo member = null;
                    foreach (Component c in listed)
                    {
                        member = FindMember(c.GetType(), pair.Key);
                        if (member != null)
                        {
                            owner = c;
                            break;
                        }
                    }
                    if (member == null)
                    {
                        throw Error(file, line, "no field '" + pair.Key + "' on " + string.Join(", ", listed.Select(c => c.GetType().Name)));
                    }
                    Type type = MemberType(member);
                    if (pair.Value.StartsWith("@") && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
                    {
                        references.Add(new Reference { line = line, node = go.transform, owner = owner, member = member, path = pair.Value.Substring(1) });
                    }
                    else
                    {
                        SetMember(owner, member, ParseValue(file, line, type, pair.Value, pair.Key));
                    }
                }
            }
            if (root == null)
            {
                throw Error(file, 1, "empty view");
            }
            foreach (Reference r in references)
            {
                SetMember(r.owner, r.member, Resolve(file, r));
            }
            return root;
        }

        private static Exception Error(string file, int line, string message)
        {
            return new InvalidDataException(file + ":" + line + ": " + message);
        }

        private static Type FindType(string file, int line, string name)
        {
            if (types == null || assemblyCount != AppDomain.CurrentDomain.GetAssemblies().Length)
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                assemblyCount = assemblies.Length;
                types = new Dictionary<string, List<Type>>();
                string engine = typeof(Component).Assembly.GetName().Name;
                foreach (Assembly a in assemblies.Where(a => a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == engine)))
                {
                    Type[] all;
                    try
                    {
                        all = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        all = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type t in all)
                    {
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                        {
                            foreach (string key in new[] { t.Name, t.FullName }.Distinct())
                            {
                                if (!types.TryGetValue(key, out List<Type> list))
                                {
                                    types[key] = list = new List<Type>();
                                }
                                list.Add(t);
                            }
                        }
                    }
                }
            }
            if (!types.TryGetValue(name, out List<Type> found))
            {
                throw Error(file, line, "unknown component '" + name + "'");
            }
            if (found.Count > 1)
            {
                throw Error(file, line, "ambiguous component '" + name + "': " + string.Join(", ", found.Select(t => t.FullName)));
            }
            return found[0];
        }

        private static List<KeyValuePair<string, string>> ParseFields(string file, int line, string text)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            foreach (string field in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = field.IndexOf('=');
                if (eq <= 0)
                {
                    throw Error(file, line, "expected field=value at '" + field + "'");
                }
                result.Add(new KeyValuePair<string, string>(field.Substring(0, eq), field.Substring(eq + 1)));
            }
            return result;
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null)
                {
                    return f;
                }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.SetMethod != null)
                {
                    return p;
                }
            }
            return null;
        }

        private static Type MemberType(MemberInfo member)
        {
            return member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static void SetMember(Component owner, MemberInfo member, object value)
        {
            if (member is FieldInfo f)
            {
                f.SetValue(owner, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(owner, value);
            }
        }

        private static object ParseValue(string file, int line, Type type, string value, string key)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            try
            {
                if (type == typeof(string))
                {
                    return value;
                }
                if (type.IsEnum)
                {
                    return Enum.Parse(type, value);
                }
                if (type == typeof(bool))
                {
                    return bool.Parse(value);
                }
                if (type.IsPrimitive)
                {
                    return Convert.ChangeType(value, type, inv);
                }
                if (type == typeof(Sprite[]))
                {
                    Sprite[] sprites = new Sprite[int.Parse(value, inv)];
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        sprites[i] = new Sprite(key + i);
                    }
                    return sprites;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                throw Error(file, line, "bad value for " + key + ": " + value);
            }
            throw Error(file, line, "cannot set " + key + " (" + type.Name + ") from '" + value + "'");
        }

        private static object Resolve(string file, Reference r)
        {
            Transform t = r.node.Find(r.path);
            Type type = MemberType(r.member);
            if (t == null)
            {
                throw Error(file, r.line, "no node at @" + r.path);
            }
            if (type == typeof(GameObject))
            {
                return t.gameObject;
            }
            foreach (Component c in t.gameObject.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            throw Error(file, r.line, "no " + type.Name + " at @" + r.path);
        }
    }
}
