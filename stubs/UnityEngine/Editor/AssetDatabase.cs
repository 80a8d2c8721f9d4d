// Stand-in for UnityEditor.AssetDatabase, the editor resource mode's loader: "Assets/..." paths are
// read from Application.dataPath. .prefab gives a GameObject template (PrefabParser); text files
// (.txt .xml .json .bytes) give a TextAsset; .png/.jpg a Texture2D (or a Sprite when asked);
// .mat a blank Material; .wav/.mp3 an AudioClip. An art path with no file (or an art format that
// is not decoded) gives a blank placeholder of the asked type. Loaded assets are cached per path
// and type until destroyed, as Unity shares one asset object among its users.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        private static readonly Dictionary<(string, Type), Object> Cache = new Dictionary<(string, Type), Object>();

        private static readonly HashSet<string> TextExtensions = new HashSet<string> { ".txt", ".xml", ".json", ".bytes" };
        private static readonly HashSet<string> ImageExtensions = new HashSet<string> { ".png", ".jpg" };
        private static readonly HashSet<string> AudioExtensions = new HashSet<string> { ".wav", ".mp3" };

        /// <summary>The file an "Assets/..." path names: Application.dataPath stands for "Assets".</summary>
        private static string GetFullPath(string assetPath)
        {
            assetPath = assetPath.Replace('\\', '/');
            if (assetPath == "Assets" || assetPath.StartsWith("Assets/", StringComparison.Ordinal))
            {
                assetPath = assetPath.Substring("Assets".Length).TrimStart('/');
            }
            return Path.Combine(Application.dataPath, assetPath);
        }

        public static bool Exists(string assetPath) => File.Exists(GetFullPath(assetPath));

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => LoadAssetAtPath(assetPath, typeof(T)) as T;

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            type ??= typeof(Object);
            var key = (assetPath, type);
            if (Cache.TryGetValue(key, out var cached) && cached != null)
            {
                return cached;
            }
            var asset = Load(GetFullPath(assetPath), type);
            if (asset != null)
            {
                Cache[key] = asset;
            }
            return asset;
        }

        private static Object Load(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            bool exists = File.Exists(file);
            if (extension == ".prefab")
            {
                if (!exists)
                {
                    return null;
                }
                var root = PrefabParser.Parse(File.ReadAllText(file), file);
                return typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : Fit(root, type);
            }
            if (TextExtensions.Contains(extension))
            {
                return exists ? Fit(new TextAsset(File.ReadAllBytes(file), name), type) : null;
            }
            if (ImageExtensions.Contains(extension) && exists)
            {
                var texture = new Texture2D(2, 2) { name = name };
                if (texture.LoadImage(File.ReadAllBytes(file)))
                {
                    return type == typeof(Sprite) ? ToSprite(texture) : Fit(texture, type);
                }
            }
            if (AudioExtensions.Contains(extension) && exists)
            {
                var clip = AudioDecoder.Decode(File.ReadAllBytes(file), name);
                if (clip != null)
                {
                    return Fit(clip, type);
                }
            }
            // A missing or undecoded image or audio file, any .mat file and a path with an
            // unlisted extension end here in a blank placeholder when the asked type allows one,
            // whereas Unity's LoadAssetAtPath gives null when no asset is at the path and loads a
            // material with the settings saved in its file.
            return Placeholder(type, extension, name);
        }

        private static Object Fit(Object asset, Type type) => type.IsInstanceOfType(asset) ? asset : null;

        private static Sprite ToSprite(Texture2D texture) =>
            Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

        /// <summary>A blank asset of the asked type (by the extension when any type will do).</summary>
        private static Object Placeholder(Type type, string extension, string name)
        {
            if (type == typeof(Object))
            {
                type = extension == ".mat" ? typeof(Material)
                    : ImageExtensions.Contains(extension) ? typeof(Texture2D)
                    : AudioExtensions.Contains(extension) ? typeof(AudioClip)
                    : null;
            }
            Object asset;
            if (type == null || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(TextAsset))
            {
                return null;
            }
            if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = Blank();
            }
            else if (type == typeof(Sprite))
            {
                asset = ToSprite(Blank());
            }
            else if (type == typeof(AudioClip))
            {
                asset = AudioClip.Create(name, 1, 1, 44100, false);
            }
            else if (type == typeof(Shader))
            {
                return Shader.Find(name);
            }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
            asset.name = name;
            return asset;
        }

        private static Texture2D Blank()
        {
            var texture = new Texture2D(4, 4);
            texture.SetPixels(Array.ConvertAll(new Color[16], _ => Color.white));
            return texture;
        }
    }
}
