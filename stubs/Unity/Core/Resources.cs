// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): text assets are the files of Assets/Resources/ (asked for
// by path without extension); prefabs, ScriptableObjects and sprites come from the host's registry (UnityHost.Host.Register).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityHost;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        static string Folder
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        static Object Load(string path, Type type)
        {
            Object asset;
            if (registry.TryGetValue(path, out asset))
            {
                var found = OfType(asset, type);
                if (found != null)
                    return found;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
                return LoadText(path);
            return null;
        }

        // Everything under the folder (and its sub-folders), by path.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = path.TrimEnd('/') + "/";
            var found = new List<T>();
            foreach (var entry in registry.OrderBy(e => e.Key, StringComparer.OrdinalIgnoreCase))
            {
                if (!entry.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    continue;
                var asset = OfType(entry.Value, typeof(T));
                if (asset != null)
                    found.Add((T)asset);
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                var folder = Path.Combine(Folder, path);
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        if (file.EndsWith(".meta"))
                            continue;
                        var relative = Path.GetRelativePath(Folder, file).Replace('\\', '/');
                        found.Add((T)(Object)LoadText(relative.Substring(0, relative.Length - Path.GetExtension(relative).Length)));
                    }
                }
            }
            return found.ToArray();
        }

        // Nothing is held back in the stand-in; done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }

        // A registered GameObject also answers for its components.
        static Object OfType(Object asset, Type type)
        {
            if (asset == null)
                return null;
            if (type.IsInstanceOfType(asset))
                return asset;
            var go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return null;
        }

        static TextAsset LoadText(string path)
        {
            TextAsset text;
            if (texts.TryGetValue(path, out text) && text)
                return text;
            var full = Path.Combine(Folder, path);
            var directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
                return null;
            var name = Path.GetFileName(full);
            // Any extension except .meta is read here as a text asset, taking the first match by
            // ordinal order when several files share the name, while Unity gives a TextAsset only
            // for the file types it imports as text, such as .txt, .json or .bytes.
            var file = Directory.GetFiles(directory, name + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null)
                return null;
            text = new TextAsset(File.ReadAllBytes(file)) { name = name };
            texts[path] = text;
            return text;
        }

        internal static void Reset()
        {
            foreach (var asset in registry.Values)
            {
                if (!ReferenceEquals(asset, null))
                    asset.m_Destroyed = true;
            }
            registry.Clear();
            texts.Clear();
        }
    }
}
