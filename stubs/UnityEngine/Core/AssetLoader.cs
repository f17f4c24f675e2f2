// Stand-in for Unity's asset database and scene files: builds prefabs, ScriptableObjects, TextAssets and scenes from plain data.
// Format (Resources/**/*.asset, Scenes/<buildIndex>_<Name>.scene), one object a line, children indented 2 spaces a level:
//   Name key=value ...     GameObject (a root at column 0); keys: active=false, pos=x,y,z, rot=x,y,z (local euler), scale=x,y,z
//     +Type key=value ...  component of the GameObject above (+RectTransform, a UI component, or a RectTransform parent
//                          makes its Transform a RectTransform)
//     Child ...            child GameObject
//   *Type Name             ScriptableObject (column 0); its fields as key=value on the indented lines below
// '#' starts a comment; "quoted text" with \" \\ \n escapes; arrays/lists a|b|c (empty value: empty); plain objects {k=v k=v};
// vectors and colours 1,0.5,0 (colours also #RRGGBB[AA]); Quaternion as euler x,y,z; a UnityEngine.Object field names an asset
// (ScriptableObject, prefab, TextAsset, or a blank Texture/Sprite/AudioClip/Material/RenderTexture), or @path/child in the same root.
// Resources/**/*.txt are TextAssets named by their file name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        private sealed class Node
        {
            public string Where;
            public int Indent;
            public List<string> Tokens;
            public readonly List<Node> Children = new List<Node>();
        }

        private sealed class Entry
        {
            public Object Asset;
            public string Folder;
        }

        private static Dictionary<string, List<Entry>> s_assets;
        private static readonly Dictionary<(Type, string), Object> s_placeholders = new Dictionary<(Type, string), Object>();
        private static Dictionary<string, List<Type>> s_types;

        public static void EnsureIndexed()
        {
            if (s_assets != null) return;
            s_assets = new Dictionary<string, List<Entry>>();
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(dir)) return;
            foreach (var file in Files(dir, "*.txt"))
                Add(new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file)), dir, file);
            var pending = new List<Action>();
            var scriptables = new List<ScriptableObject>();
            foreach (var file in Files(dir, "*.asset"))
                foreach (var node in Parse(file))
                {
                    if (node.Tokens[0].StartsWith("*"))
                    {
                        var so = CreateScriptable(node, pending);
                        if (so is null) continue;
                        scriptables.Add(so);
                        Add(so, dir, file);
                    }
                    else Add(Build(node, null, null, pending), dir, file);
                }
            foreach (var action in pending) action();
            foreach (var so in scriptables)
            {
                var messages = Messages.For(so.GetType());
                Engine.Send(so, messages.Awake);
                Engine.Send(so, messages.OnEnable);
            }
        }

        private static IEnumerable<string> Files(string dir, string pattern) =>
            Directory.GetFiles(dir, pattern, SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal);

        private static void Add(Object asset, string dir, string file)
        {
            var folder = Path.GetRelativePath(dir, Path.GetDirectoryName(file)).Replace('\\', '/');
            if (!s_assets.TryGetValue(asset.name, out var list)) s_assets[asset.name] = list = new List<Entry>();
            list.Add(new Entry { Asset = asset, Folder = folder });
        }

        /// <summary>The root GameObjects of a scene file, built but not yet in the scene.</summary>
        public static List<GameObject> LoadScene(string file)
        {
            EnsureIndexed();
            var pending = new List<Action>();
            var roots = Parse(file).Select(node => Build(node, null, null, pending)).ToList();
            foreach (var action in pending) action();
            return roots;
        }

        /// <summary>An asset by name and type; folder only chooses among assets of the same name.</summary>
        public static Object Lookup(string name, string folder, Type type)
        {
            EnsureIndexed();
            if (s_assets.TryGetValue(name, out var list))
            {
                var matches = list.Select(e => (e.Folder, obj: Match(e.Asset, type))).Where(x => x.obj is not null).ToList();
                if (matches.Count > 0)
                    return matches.FirstOrDefault(x => string.Equals(x.Folder, folder ?? ".", StringComparison.OrdinalIgnoreCase)).obj ?? matches[0].obj;
            }
            return Placeholder(name, type);
        }

        private static Object Match(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        private static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type != typeof(Texture2D) && type != typeof(Sprite) && type != typeof(AudioClip) && type != typeof(Material) && type != typeof(RenderTexture))
                return null;
            if (!s_placeholders.TryGetValue((type, name), out var o))
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                s_placeholders[(type, name)] = o;
            }
            return o;
        }

        // ---- building objects ----

        private static GameObject Build(Node node, Transform parent, GameObject root, List<Action> pending)
        {
            var types = node.Children.Where(c => c.Tokens[0].StartsWith("+")).ToDictionary(c => c, c => FindType(c.Tokens[0].Substring(1), typeof(Component), c));
            var rect = parent is RectTransform || types.Values.Any(t => t == typeof(RectTransform) || GameObject.NeedsRect(t));
            var go = new GameObject(Unquote(node.Tokens[0]), rect);
            root ??= go;
            if (parent is not null)
            {
                go.m_transform.m_parent = parent;
                parent.m_children.Add(go.m_transform);
            }
            foreach (var (key, raw) in Pairs(node.Tokens.Skip(1), node))
            {
                var t = go.m_transform;
                switch (key)
                {
                    case "active": go.m_activeSelf = (bool)Convert(raw, typeof(bool), null, node); break;
                    case "pos": t.m_localPosition = (Vector3)Convert(raw, typeof(Vector3), null, node); break;
                    case "rot": t.m_localRotation = (Quaternion)Convert(raw, typeof(Quaternion), null, node); break;
                    case "scale": t.m_localScale = (Vector3)Convert(raw, typeof(Vector3), null, node); break;
                    default: Debug.LogError($"{node.Where}: unknown GameObject key {key}"); break;
                }
            }
            foreach (var child in node.Children)
            {
                if (!child.Tokens[0].StartsWith("+"))
                {
                    Build(child, go.m_transform, root, pending);
                    continue;
                }
                var type = types[child];
                if (type is null) continue;
                var component = typeof(Transform).IsAssignableFrom(type) ? go.m_transform : go.AddComponent(type);
                pending.Add(() => SetMembers(component, child.Tokens.Skip(1), root, child));
            }
            return go;
        }

        private static ScriptableObject CreateScriptable(Node node, List<Action> pending)
        {
            var type = FindType(node.Tokens[0].Substring(1), typeof(ScriptableObject), node);
            if (type is null || node.Tokens.Count < 2) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = Unquote(node.Tokens[1]);
            pending.Add(() =>
            {
                SetMembers(so, node.Tokens.Skip(2), null, node);
                foreach (var child in node.Children) SetMembers(so, child.Tokens, null, child);
            });
            return so;
        }

        private static void SetMembers(object target, IEnumerable<string> tokens, GameObject root, Node node)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var (key, raw) in Pairs(tokens, node))
            {
                var done = false;
                for (var t = target.GetType(); t != null && !done; t = t.BaseType)
                {
                    var field = t.GetField(key, flags);
                    var property = field == null ? t.GetProperty(key, flags) : null;
                    if (field != null) field.SetValue(target, Convert(raw, field.FieldType, root, node));
                    else if (property?.SetMethod != null) property.SetValue(target, Convert(raw, property.PropertyType, root, node));
                    else continue;
                    done = true;
                }
                if (!done) Debug.LogError($"{node.Where}: {target.GetType().Name} has no field or settable property {key}");
            }
        }

        private static IEnumerable<(string, string)> Pairs(IEnumerable<string> tokens, Node node)
        {
            foreach (var token in tokens)
            {
                var i = Split(token, '=', 1)[0].Length;
                if (i == token.Length) Debug.LogError($"{node.Where}: expected key=value, got {token}");
                else yield return (token.Substring(0, i), token.Substring(i + 1));
            }
        }

        // ---- values ----

        private static object Convert(string raw, Type type, GameObject root, Node node)
        {
            try
            {
                if (type == typeof(string)) return Unquote(raw);
                if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var parts = raw.Length == 0 ? new List<string>() : Split(raw, '|');
                    var array = Array.CreateInstance(elementType, parts.Count);
                    for (var i = 0; i < parts.Count; i++) array.SetValue(Convert(parts[i], elementType, root, node), i);
                    if (type.IsArray) return array;
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in array) list.Add(item);
                    return list;
                }
                if (typeof(Object).IsAssignableFrom(type)) return Reference(Unquote(raw), type, root, node);
                var text = Unquote(raw);
                if (type.IsEnum) return Enum.Parse(type, text);
                if (type == typeof(bool)) return bool.Parse(text);
                if (type.IsPrimitive) return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                if (type == typeof(Quaternion)) return Quaternion.Euler((Vector3)Convert(raw, typeof(Vector3), root, node));
                if (text.StartsWith("{") && text.EndsWith("}"))
                {
                    var obj = Activator.CreateInstance(type, true);
                    SetMembers(obj, Tokenize(text.Substring(1, text.Length - 2)), root, node);
                    return obj;
                }
                if (type.IsValueType && (type.GetField("x") != null || type.GetField("r") != null)) return Numbers(text, type);
                if (!type.IsValueType && text.Length == 0) return null;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Debug.LogError($"{node.Where}: cannot read '{raw}' as {type.Name}: {e.Message}");
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            Debug.LogError($"{node.Where}: cannot read '{raw}' as {type.Name}");
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>Vector-like structs (fields x,y,z,w) and colours (r,g,b,a; alpha defaults to opaque).</summary>
        private static object Numbers(string text, Type type)
        {
            var isColor = type.GetField("r") != null;
            var names = isColor ? new[] { "r", "g", "b", "a" } : new[] { "x", "y", "z", "w" };
            var value = Activator.CreateInstance(type);
            var bytes = type.GetField(names[0]).FieldType == typeof(byte);
            var numbers = new List<double>();
            if (text.StartsWith("#"))
                for (var i = 1; i + 1 < text.Length; i += 2)
                    numbers.Add(int.Parse(text.Substring(i, 2), NumberStyles.HexNumber) / (bytes ? 1.0 : 255.0));
            else numbers.AddRange(text.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)));
            if (isColor && numbers.Count == 3) numbers.Add(bytes ? 255 : 1);
            for (var i = 0; i < numbers.Count && i < names.Length; i++)
            {
                var field = type.GetField(names[i]);
                if (field != null) field.SetValue(value, System.Convert.ChangeType(numbers[i], field.FieldType, CultureInfo.InvariantCulture));
            }
            return value;
        }

        private static Object Reference(string name, Type type, GameObject root, Node node)
        {
            if (name.Length == 0) return null;
            Object found;
            if (name.StartsWith("@"))
            {
                var path = name.Substring(1);
                var t = root is null ? null : path.Length == 0 ? root.transform : root.transform.Find(path);
                found = t is null ? null : type == typeof(GameObject) ? t.gameObject : t.gameObject.GetComponent(type);
            }
            else found = Lookup(name, null, type);
            if (found is null) Debug.LogError($"{node.Where}: no {type.Name} named {name}");
            return found;
        }

        // ---- text ----

        private static List<Node> Parse(string file)
        {
            var roots = new List<Node>();
            var stack = new List<Node>();
            var lines = File.ReadAllLines(file);
            for (var i = 0; i < lines.Length; i++)
            {
                var text = lines[i].TrimStart(' ');
                var tokens = Tokenize(text);
                if (tokens.Count == 0) continue;
                var node = new Node { Where = $"{Path.GetFileName(file)}:{i + 1}", Indent = lines[i].Length - text.Length, Tokens = tokens };
                while (stack.Count > 0 && stack[stack.Count - 1].Indent >= node.Indent) stack.RemoveAt(stack.Count - 1);
                (stack.Count == 0 ? roots : stack[stack.Count - 1].Children).Add(node);
                stack.Add(node);
            }
            return roots;
        }

        /// <summary>Splits at white space outside quotes and braces; a token starting with '#' ends the line.</summary>
        private static List<string> Tokenize(string s)
        {
            var tokens = new List<string>();
            var current = new StringBuilder();
            var quoted = false;
            var depth = 0;
            for (var i = 0; i < s.Length; i++)
            {
                var ch = s[i];
                if (quoted)
                {
                    current.Append(ch);
                    if (ch == '\\' && i + 1 < s.Length) current.Append(s[++i]);
                    else if (ch == '"') quoted = false;
                    continue;
                }
                if (ch == '#' && current.Length == 0 && depth == 0) break;
                if (char.IsWhiteSpace(ch) && depth == 0)
                {
                    if (current.Length > 0) tokens.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                if (ch == '"') quoted = true;
                else if (ch == '{') depth++;
                else if (ch == '}') depth--;
                current.Append(ch);
            }
            if (current.Length > 0) tokens.Add(current.ToString());
            return tokens;
        }

        /// <summary>Splits at sep outside quotes and braces (at most max splits).</summary>
        private static List<string> Split(string s, char sep, int max = int.MaxValue)
        {
            var parts = new List<string>();
            var quoted = false;
            var depth = 0;
            var start = 0;
            for (var i = 0; i < s.Length; i++)
            {
                var ch = s[i];
                if (quoted)
                {
                    if (ch == '\\') i++;
                    else if (ch == '"') quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == '{') depth++;
                else if (ch == '}') depth--;
                else if (ch == sep && depth == 0 && parts.Count < max)
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        private static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
            var sb = new StringBuilder();
            for (var i = 1; i < s.Length - 1; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length - 1)
                {
                    i++;
                    sb.Append(s[i] == 'n' ? '\n' : s[i]);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        // ---- types ----

        private static Type FindType(string name, Type baseType, Node node)
        {
            if (s_types == null) IndexTypes();
            var candidates = s_types.TryGetValue(name, out var list) ? list.Where(baseType.IsAssignableFrom).Distinct().ToList() : new List<Type>();
            if (candidates.Count == 1) return candidates[0];
            Debug.LogError($"{node.Where}: " + (candidates.Count == 0 ? $"no {baseType.Name} type {name}" : $"type name {name} is ambiguous"));
            return candidates.FirstOrDefault();
        }

        /// <summary>Types of the engine stand-in and of the game's script assembly "Game", as Unity knows its own.</summary>
        private static void IndexTypes()
        {
            s_types = new Dictionary<string, List<Type>>();
            foreach (var assembly in new[] { typeof(Object).Assembly, Assembly.Load("Game") })
                foreach (var type in assembly.GetTypes())
                    foreach (var key in new[] { type.Name, type.FullName?.Replace('+', '.') })
                    {
                        if (key == null) continue;
                        if (!s_types.TryGetValue(key, out var list)) s_types[key] = list = new List<Type>();
                        list.Add(type);
                    }
        }
    }
}
