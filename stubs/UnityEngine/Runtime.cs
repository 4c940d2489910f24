// Stand-in for the Unity engine's runtime services: time, logging, the application, resources, saved
// preferences, and the blank components (camera, collider, animation, particles, textures).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Game time: it advances only with frames, 1/30 s a frame.</summary>
    public static class Time
    {
        public const float FrameLength = 1f / 30f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Game time here, so it moves only with frames; in Unity it counts real seconds since
        /// startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance()
        {
            // Always one frame length here; Unity measures each frame's actual duration.
            deltaTime = FrameLength;
            time += FrameLength;
        }
    }

    /// <summary>Logs to standard error. Exceptions are also kept, so that a caller can tell.</summary>
    public static class Debug
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer,
        WindowsEditor,
        OSXEditor,
    }

    public static class Application
    {
        internal static bool s_network = true;

        /// <summary>The folder of the saved data; the host and each test set it.</summary>
        public static string persistentDataPath { get; internal set; } = ".";
        /// <summary>
        /// Always Android here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool QuitRequested { get; internal set; }

        public static NetworkReachability internetReachability
        {
            get { return s_network ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void OpenURL(string url)
        {
            // Only logs here; Unity opens the URL.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size here; Unity gives the real screen or window size.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text, byte[] bytes)
        {
            this.text = text;
            this.bytes = bytes;
        }

        public string text { get; private set; }
        public byte[] bytes { get; private set; }
    }

    /// <summary>
    /// The Resources folder beside the binaries. A text file loads as a TextAsset; a prefab, which has no
    /// file, loads as one blank placeholder object per path.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (s_loaded.TryGetValue(path, out asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                byte[] bytes = File.ReadAllBytes(file);
                asset = new TextAsset(System.Text.Encoding.UTF8.GetString(bytes), bytes) { name = Path.GetFileName(path) };
            }
            else if (type == typeof(Object) || type == typeof(GameObject))
            {
                // A GameObject or untyped load with no file, and any Texture2D load, give a blank
                // object here, cached per path; Unity returns null for a missing asset.
                asset = new GameObject(Path.GetFileName(path), true, true);
            }
            else if (type == typeof(Texture2D))
            {
                asset = new Texture2D(1, 1) { name = Path.GetFileName(path) };
            }
            else
            {
                return null;
            }
            s_loaded[path] = asset;
            return asset;
        }
    }

    /// <summary>Saved keys: one JSON object (name to int, float or string) in a file of the data folder.</summary>
    public static class PlayerPrefs
    {
        public const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> s_values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var kv in JObject.Parse(File.ReadAllText(FilePath)))
                        {
                            JToken v = kv.Value;
                            s_values[kv.Key] = v.Type == JTokenType.Integer ? (object)v.Value<int>()
                                : v.Type == JTokenType.Float ? (object)v.Value<float>()
                                : v.ToString();
                        }
                    }
                }
                return s_values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public class Camera : Behaviour
    {
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // No projection here: the point is only shifted by the camera position and half the
            // screen, unlike Unity, which applies the camera's view and projection.
            return position - transform.position + new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class AnimationState
    {
        public float time { get; set; }
        public float length { get; set; }
    }

    /// <summary>An animation with no clips: it keeps a state per clip name that was asked for.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_states.TryGetValue(name, out s))
                {
                    s = new AnimationState();
                    m_states[name] = s;
                }
                return s;
            }
        }

        public bool Play()
        {
            // Plays nothing and returns true; Unity returns false when there is no clip to play.
            return true;
        }

        public bool Play(string name)
        {
            return true;
        }

        public void Stop()
        {
        }

        public void Rewind()
        {
            foreach (AnimationState s in m_states.Values)
            {
                s.time = 0;
            }
        }

        public void Sample()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public enum TextureFormat
    {
        ARGB32,
        RGBA32,
        RGB24,
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        /// <summary>Takes the size from a PNG header; other data is kept as it is.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            // No pixels are decoded: a PNG only sets the size, and other non-empty data leaves the
            // size unchanged yet returns true, whereas Unity decodes the image into the texture.
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
    }
}
