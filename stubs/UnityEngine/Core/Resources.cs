// Stand-in for the engine's Resources (UnityEngine): loads the files under the resources folder
// (src/Resources) by path without extension, as text assets, textures, sprites or audio clips.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The folder that holds the resources; the player points it at src/Resources.</summary>
        public static string Root = "Resources";

        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Forget() { loaded.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : LoadFile(file, type);
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, type)).Where(o => o != null).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        static Object LoadFile(string file, Type type)
        {
            string key = file + "|" + type.Name;
            if (loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            Object result = null;
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = name;
                if (type == typeof(Sprite))
                {
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    sprite.name = name;
                    result = sprite;
                }
                else if (type.IsAssignableFrom(typeof(Texture2D))) result = tex;
            }
            else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg")
            {
                // The clip carries a length only, read from a WAV header, and any other file, MP3
                // and OGG included, gets 1 second; Unity imports the actual sound.
                if (type.IsAssignableFrom(typeof(AudioClip))) result = new AudioClip(name, WavLength(file));
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                result = new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (result != null) loaded[key] = result;
            return result;
        }

        static float WavLength(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length < 44 || b[0] != 'R' || b[1] != 'I') return 1f;
            int byteRate = BitConverter.ToInt32(b, 28);
            return byteRate <= 0 ? 1f : (b.Length - 44) / (float)byteRate;
        }
    }
}
