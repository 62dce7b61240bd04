// Stand-in for UnityEngine's Resources, TextAsset and JsonUtility (the engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T).IsAssignableFrom(typeof(GameObject)) && prefabs.TryGetValue(path, out var prefab))
            {
                return prefab as T;
            }
            // Other asset types give null here; Unity loads any type stored under Resources.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var directory = Path.GetDirectoryName(full);
            var fileName = Path.GetFileName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            var file = Directory.GetFiles(directory)
                .Where(f => Path.GetFileNameWithoutExtension(f) == fileName)
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = fileName } as T;
        }

        public static void Register(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
            prefab.prefabAsset = true;
        }

        internal static void Clear() => prefabs.Clear();
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are written too, which Unity's JsonUtility skips; private
        /// [SerializeField] fields are not.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => obj == null ? string.Empty : JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, options);
    }
}
