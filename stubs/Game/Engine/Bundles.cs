// Stand-in for the engine's asset bundles (UnityEngine): a plain text file of named prefabs and materials, built
// when loaded. One item a line, nested by indentation, '#' comments, words split on spaces ("quotes" keep them):
//   material <name> <shader>, then: <property> <r g b a | number | white | none>
//   object <name>, then: object (a child) | active false | layer n | position x y z | scale x y z |
//     component <Type>, then: <field> <value(s)>, or "+ <list field>" with the new element's fields below.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Null, with the reason logged, when the file cannot be read.
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                // Every call here builds a fresh, independent bundle, whereas Unity refuses to
                // load a bundle while one with the same files is still loaded.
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

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out var o) ? o as T : null;

        private sealed class Node
        {
            public string[] words;
            public readonly List<Node> children = new List<Node>();
        }

        private static List<Node> Parse(string[] lines)
        {
            var top = new Node();
            var open = new List<(int indent, Node node)> { (-1, top) };
            foreach (var line in lines)
            {
                string t = line.Trim();
                if (t.Length == 0 || t[0] == '#') continue;
                int indent = line.Length - line.TrimStart().Length;
                while (open[open.Count - 1].indent >= indent) open.RemoveAt(open.Count - 1);
                var words = Regex.Matches(t, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
                var n = new Node { words = words };
                open[open.Count - 1].node.children.Add(n);
                open.Add((indent, n));
            }
            return top.children;
        }

        private void Read(string[] lines)
        {
            var nodes = Parse(lines);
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
            var type = m.shader.GetPropertyType(m.shader.FindPropertyIndex(n.words[0]));
            if (type == ShaderPropertyType.Color) m.SetColor(n.words[0], (Color)Value(typeof(Color), w, null));
            else if (type == ShaderPropertyType.Texture) m.SetTexture(n.words[0], w[0] == "white" ? Texture2D.whiteTexture : null);
            else m.SetFloat(n.words[0], (float)Value(typeof(float), w, null));
        }

        // Component fields are collected to be set once all objects exist.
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
                        var type = typeof(AssetBundle).Assembly.GetTypes().First(x => x.Name == rest[0] && typeof(Component).IsAssignableFrom(x));
                        var comp = go.AddComponent(type);
                        fields.AddRange(c.children.Select(f => ((object)comp, f)));
                        break;
                    case "active": go.SetActive(bool.Parse(rest[0])); break;
                    case "layer": go.layer = int.Parse(rest[0]); break;
                    case "position": go.transform.localPosition = (Vector3)Value(typeof(Vector3), rest, null); break;
                    case "scale": go.transform.localScale = (Vector3)Value(typeof(Vector3), rest, null); break;
                }
            }
            return go;
        }

        private void Assign(object target, Node n, GameObject root)
        {
            bool add = n.words[0] == "+";
            string member = n.words[add ? 1 : 0];
            var t = target.GetType();
            var f = t.GetField(member, BindingFlags.Public | BindingFlags.Instance);
            var p = f == null ? t.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
            Type mt = f?.FieldType ?? p.PropertyType;
            object value;
            if (add)
            {
                object e = Activator.CreateInstance(mt.GetGenericArguments()[0], true);
                foreach (var c in n.children) Assign(e, c, root);
                var old = f != null ? f.GetValue(target) : p.GetValue(target);
                value = Collect(mt, ((IEnumerable)old).Cast<object>().Append(e).ToArray());
            }
            else value = Value(mt, n.words.Skip(1).ToArray(), root);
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

        private object Value(Type t, string[] w, GameObject root)
        {
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            string all = string.Join(" ", w);
            if (t == typeof(string)) return all;
            if (t == typeof(bool)) return bool.Parse(w[0]);
            if (t == typeof(float)) return F(0);
            if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
            if (t == typeof(Color)) return new Color(F(0), F(1), F(2), w.Length > 3 ? F(3) : 1f);
            if (t.IsArray || t.IsGenericType)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return Collect(t, w.Select(x => Value(et, new[] { x }, root)).ToArray());
            }
            if (t == typeof(Material)) return assets[all];
            return root.transform.Walk(true).First(g => g.name == all).GetComponent(t);
        }
    }
}
