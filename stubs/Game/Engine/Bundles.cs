// Stand-in for the engine's asset bundles (UnityEngine): a plain text file of named prefabs and materials, built
// when loaded. One item a line, nested by indentation, '#' comment lines, words split on spaces ("quotes" keep them):
//   material <name> <shader>   then: <property> <value>   (colour r g b [a], number, or texture white / none)
//   object <name>              a prefab at the top, a child when nested; then: active false | layer n |
//                              position x y z | rotation x y z | scale x y z | component <TypeName>, then its
//                              fields: <field> <value>, or "+ <list field>" with the new element's fields below.
// Values: numbers, true/false, enum names, "x y z", "r g b [a]", text, material names, names of objects in the same
// prefab (GameObject, Transform and component references), lists as several words.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private static Type[] componentTypes;
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Null when the file is missing or unreadable (the reason is logged).</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                bundle.Read(File.ReadAllLines(path));
                return bundle;
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to read the asset bundle " + path + ": " + e.Message);
                return null;
            }
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;
        public Object LoadAsset(string name) => assets.TryGetValue(name, out var o) ? o : null;
        public void Unload(bool unloadAllLoadedObjects) { }

        private sealed class Node
        {
            public int line;
            public string[] words;
            public readonly List<Node> children = new List<Node>();
        }

        private static Exception Error(Node n, string message) => new FormatException("line " + n.line + ": " + message);

        private static List<Node> Parse(string[] lines)
        {
            var top = new Node();
            var open = new List<(int indent, Node node)> { (-1, top) };
            for (int i = 0; i < lines.Length; i++)
            {
                string t = lines[i].Trim();
                if (t.Length == 0 || t[0] == '#') continue;
                int indent = lines[i].Length - lines[i].TrimStart().Length;
                while (open[open.Count - 1].indent >= indent) open.RemoveAt(open.Count - 1);
                var words = Regex.Matches(t, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
                var n = new Node { line = i + 1, words = words };
                open[open.Count - 1].node.children.Add(n);
                open.Add((indent, n));
            }
            return top.children;
        }

        private void Read(string[] lines)
        {
            var nodes = Parse(lines);
            foreach (var n in nodes.Where(n => n.words[0] != "material" && n.words[0] != "object")) throw Error(n, "unknown item " + n.words[0]);
            foreach (var n in nodes.Where(n => n.words[0] == "material"))
            {
                var m = new Material(Shader.Find(n.words[2])) { name = n.words[1] };
                foreach (var p in n.children) SetProperty(m, p);
                assets[m.name] = m;
            }
            using (StandIn.Engine.BuildingPrefabs())
                foreach (var n in nodes.Where(n => n.words[0] == "object"))
                {
                    var fields = new List<(object target, Node node)>();
                    var go = Build(n, null, fields);
                    foreach (var (target, node) in fields) Assign(target, node, go);
                    assets[go.name] = go;
                }
        }

        private void SetProperty(Material m, Node n)
        {
            string[] w = n.words.Skip(1).ToArray();
            int i = m.shader.FindPropertyIndex(n.words[0]);
            var type = i >= 0 ? m.shader.GetPropertyType(i) : w.Length > 2 ? Rendering.ShaderPropertyType.Color : Rendering.ShaderPropertyType.Float;
            if (type == Rendering.ShaderPropertyType.Color) m.SetColor(n.words[0], (Color)Value(typeof(Color), w, null, n));
            else if (type == Rendering.ShaderPropertyType.Texture) m.SetTexture(n.words[0], w[0] == "white" ? Texture2D.whiteTexture : null);
            else m.SetFloat(n.words[0], (float)Value(typeof(float), w, null, n));
        }

        private static Type ComponentType(string name, Node n)
        {
            componentTypes = componentTypes ?? typeof(AssetBundle).Assembly.GetTypes().Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract).ToArray();
            return componentTypes.FirstOrDefault(x => x.FullName == name) ?? componentTypes.FirstOrDefault(x => x.Name == name) ?? throw Error(n, "unknown component " + name);
        }

        /// <summary>Makes the object and its children; component fields are collected to be set once all exist.</summary>
        private GameObject Build(Node n, Transform parent, List<(object, Node)> fields)
        {
            var go = new GameObject(n.words[1]);
            if (parent) go.transform.SetParent(parent, false);
            foreach (var c in n.children)
            {
                var rest = c.words.Skip(1).ToArray();
                switch (c.words[0])
                {
                    case "object": Build(c, go.transform, fields); break;
                    case "component":
                        var comp = go.AddComponent(ComponentType(rest[0], c));
                        fields.AddRange(c.children.Select(f => ((object)comp, f)));
                        break;
                    case "active": go.SetActive(bool.Parse(rest[0])); break;
                    case "layer": go.layer = int.Parse(rest[0]); break;
                    case "position": go.transform.localPosition = (Vector3)Value(typeof(Vector3), rest, null, c); break;
                    case "rotation": go.transform.localRotation = (Quaternion)Value(typeof(Quaternion), rest, null, c); break;
                    case "scale": go.transform.localScale = (Vector3)Value(typeof(Vector3), rest, null, c); break;
                    default: throw Error(c, "unknown item " + c.words[0]);
                }
            }
            return go;
        }

        /// <summary>Sets a public field or property, or appends a new element ("+ name") to a list or array.</summary>
        private void Assign(object target, Node n, GameObject root)
        {
            bool add = n.words[0] == "+";
            string member = n.words[add ? 1 : 0];
            var t = target.GetType();
            var f = t.GetField(member, BindingFlags.Public | BindingFlags.Instance);
            var p = f == null ? t.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
            if (f == null && p == null) throw Error(n, t.Name + " has no field " + member);
            Type mt = f?.FieldType ?? p.PropertyType;
            object value;
            if (add)
            {
                Type et = mt.IsArray ? mt.GetElementType() : mt.GetGenericArguments()[0];
                object e = Activator.CreateInstance(et, true);
                foreach (var c in n.children) Assign(e, c, root);
                var old = f != null ? f.GetValue(target) : p.GetValue(target);
                value = Collect(mt, ((IEnumerable)old ?? new object[0]).Cast<object>().Append(e).ToArray());
            }
            else value = Value(mt, n.words.Skip(1).ToArray(), root, n);
            if (f != null) f.SetValue(target, value);
            else p.SetValue(target, value);
        }

        private static object Collect(Type t, object[] items)
        {
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), items.Length);
                Array.Copy(items, a, items.Length);
                return a;
            }
            var list = (IList)Activator.CreateInstance(t);
            foreach (var i in items) list.Add(i);
            return list;
        }

        private object Value(Type t, string[] w, GameObject root, Node n)
        {
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            string all = string.Join(" ", w);
            if (t == typeof(string)) return all;
            if (t == typeof(bool)) return bool.Parse(w[0]);
            if (t.IsEnum) return Enum.Parse(t, w[0], true);
            if (t.IsPrimitive) return Convert.ChangeType(double.Parse(w[0], CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
            if (t == typeof(Color)) return new Color(F(0), F(1), F(2), w.Length > 3 ? F(3) : 1f);
            if (t == typeof(Quaternion)) return Quaternion.Euler(F(0), F(1), F(2));
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return Collect(t, w.Select(x => Value(et, new[] { x }, root, n)).ToArray());
            }
            if (t == typeof(Material)) return LoadAsset(all) as Material ?? throw Error(n, "no material " + all);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = root.transform.Walk(true).FirstOrDefault(g => g.name == all) ?? throw Error(n, "no object " + all);
                return t == typeof(GameObject) ? go : (object)go.GetComponent(t) ?? throw Error(n, all + " has no " + t.Name);
            }
            throw Error(n, "cannot read a " + t.Name);
        }
    }
}
