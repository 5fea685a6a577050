// Stand-in for Unity's value types and static services: math, random, time, logging, the
// application, Resources, PlayerPrefs, the device id and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void Set(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 && this == (Vector3)other;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float distance = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return distance <= maxDistanceDelta || distance == 0f ? target : current + d * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Only the Euler angles are stored, and eulerAngles returns them exactly as given, unlike
        /// Unity, whose Quaternion keeps x, y, z and w and reports angles normalized to 0–360.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f, MidpointRounding.ToEven);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>Both ends included, as in Unity.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)(random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
        }

        /// <summary>The upper end excluded, as in Unity; an empty range gives min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.x * v.x + v.y * v.y + v.z * v.z > 1f);
                return v;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is a field set once from Engine.FrameTime, unlike Unity, where deltaTime is a
        /// read-only property measured anew each frame.
        /// </summary>
        public static float deltaTime = Engine.FrameTime;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Output(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            // Warnings and errors print the same line as Log, while Unity marks each with its own
            // log level.
            Log(message);
        }

        public static void LogError(object message)
        {
            Log(message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // This only prints the address line, while Unity opens the address in the system
            // browser.
            Engine.Output("[open] " + url);
        }

        public static void Quit()
        {
            // This only sets Engine.QuitRequested, while Unity's Quit ends the built player.
            Engine.QuitRequested = true;
        }
    }

    /// <summary>The folder Resources beside the program.</summary>
    public static class Resources
    {
        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        static readonly Dictionary<string, string[]> listings = new Dictionary<string, string[]>();

        /// <summary>A folder's files ordered by name, read from disk once: the folder does not change while the game runs.</summary>
        static string[] Files(string folder)
        {
            string[] files;
            if (!listings.TryGetValue(folder, out files))
            {
                files = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
                listings[folder] = files;
            }
            return files;
        }

        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            string file = Files(Path.GetDirectoryName(full)).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
            return file == null ? null : (T)Asset(file, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files(Path.Combine(Root, path)).Select(f => (T)Asset(f, typeof(T))).ToArray();
        }

        static Object Asset(string file, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(file);
            string extension = Path.GetExtension(file);
            if (type == typeof(TextAsset) || (type == typeof(Object) && (extension == ".json" || extension == ".txt")))
            {
                return new TextAsset { name = assetName, text = File.ReadAllText(file) };
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                // A prefab asset is not part of the scene until it is instantiated.
                var prefab = new GameObject(assetName) { blank = true };
                Engine.objects.Remove(prefab);
                return prefab;
            }
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = assetName;
            return asset;
        }
    }

    /// <summary>The persistent data folder, chosen by GAME_DATA_DIR; another folder is another device.</summary>
    static class DataFolder
    {
        public static string Path
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public static class PlayerPrefs
    {
        internal static string folder;

        static string File
        {
            get { return System.IO.Path.Combine(folder ?? (folder = DataFolder.Path), "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Read()
        {
            return System.IO.File.Exists(File)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            // Each change is written to the file at once, while Unity keeps changes in memory
            // until PlayerPrefs.Save is called or the game quits.
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
        }

        public static void DeleteKey(string key)
        {
            Dictionary<string, string> prefs = Read();
            prefs.Remove(key);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
        }
    }

    public static class SystemInfo
    {
        internal static string id;

        /// <summary>Made once and kept in the persistent data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    string file = System.IO.Path.Combine(DataFolder.Path, "device-id");
                    if (!File.Exists(file))
                    {
                        File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    }
                    id = File.ReadAllText(file).Trim();
                }
                return id;
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            // Newtonsoft also writes public properties and dictionaries, which Unity's JsonUtility
            // skips because it serializes only serializable fields.
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
