// Stand-in for the Unity engine's value types and services: Vector2/3, Color, Rect, Random, Debug,
// Application, PlayerPrefs (kept in a file under the data folder), Resources (text assets and
// images from src/Resources, prefabs that the host registers), TextAsset, Texture2D, Sprite,
// RectTransform and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        /// <summary>Integer range: max exclusive, as in Unity.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : Generator.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string persistentDataPath => Engine.DataFolder;

        /// <summary>There is no browser: the address is recorded and printed.</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Engine.Output.WriteLine("open url: " + url);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _file;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                // PlayerPrefs are kept as JSON in playerprefs.json under Engine.DataFolder, and
                // they are read again whenever that folder changes. Unity keeps them in a store of
                // each platform (the registry, a plist or shared preferences) and not under
                // persistentDataPath.
                var file = Path.Combine(Engine.DataFolder, "playerprefs.json");
                if (_file != file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement value;
            return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement value;
            return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        /// <summary>Every change is written at once, so nothing waits for Save.</summary>
        public static void Save()
        {
            var values = Values;
            Directory.CreateDirectory(Engine.DataFolder);
            File.WriteAllText(_file, JsonSerializer.Serialize(values));
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        internal byte[] Data;

        public int width { get; internal set; }
        public int height { get; internal set; }

        /// <summary>There is no image codec: the bytes the texture came from are given back.</summary>
        public byte[] EncodeToJPG()
        {
            return Data;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Rect and pivot are ignored, so the sprite always covers the whole texture. Unity cuts
        /// the sprite to the rect and centres it on the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta { get; set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();

        /// <summary>The folder of the game's Resources (copied beside the program).</summary>
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>For the host: a prefab or other asset under its Resources path.</summary>
        public static void Register(string path, Object asset)
        {
            Registered[path] = asset;
        }

        public static Object Load(string path)
        {
            Object asset;
            if (Registered.TryGetValue(path, out asset)) return asset;
            foreach (var extension in new[] { ".json", ".txt", ".bytes" })
                if (File.Exists(Path.Combine(Folder, path + extension)))
                    return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(Path.Combine(Folder, path + extension)) };
            // Images are not decoded. A texture loaded here is 1 by 1 and its Data is null, so
            // EncodeToJPG on it gives null. Unity gives the image's real size and pixels.
            foreach (var extension in new[] { ".png", ".jpg" })
                if (File.Exists(Path.Combine(Folder, path + extension)))
                    return new Texture2D { name = Path.GetFileName(path), width = 1, height = 1 };
            return null;
        }

        public static Object Load(string path, Type type)
        {
            var asset = Load(path);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 8)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
        public Texture2D mainTexture { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}

// UnityEngine.Networking: the game names the namespace and uses nothing from it.
namespace UnityEngine.Networking
{
}
