// Stand-in for the Unity engine (UnityEngine): Application, Screen, SystemInfo, PlayerPrefs, Debug,
// JsonUtility, Resources and the assets (textures, sprites, audio, text), AudioSource, Animator and Camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub; Unity reports the platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");

        public static NetworkReachability internetReachability
        {
            get { return Engine.networkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened here: the URL is only logged and kept in Engine.openedUrls,
            // whereas Unity hands it to the system.
            Debug.Log("OpenURL: " + url);
            Engine.openedUrls.Add(url);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Engine.deviceId; } }
    }

    // Kept in persistentDataPath/playerprefs.json (read at first use, written by Save).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v is long n ? (int)n : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = (long)value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        /// <summary>
        /// Only this call writes the file; Unity also saves PlayerPrefs when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    // Appends to persistentDataPath/log.txt; exceptions also go to standard error.
    public static class Debug
    {
        static readonly object gate = new object();
        static StreamWriter writer;
        static string writerPath;

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Write("Error: " + message); }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
            Console.Error.WriteLine("Exception in the game: " + exception);
        }

        static void Write(string line)
        {
            lock (gate)
            {
                string path = Path.Combine(Application.persistentDataPath, "log.txt");
                if (writerPath != path)
                {
                    if (writer != null) writer.Dispose();
                    Directory.CreateDirectory(Application.persistentDataPath);
                    writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
                    writerPath = path;
                }
                writer.WriteLine(line);
            }
        }
    }

    // Newtonsoft.Json with the engine's field rules: public and [SerializeField] fields only, no properties, no dictionaries.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return obj == null ? string.Empty : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            if (!(JToken.Parse(json) is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            return o.ToObject<T>(JsonSerializer.Create(settings));
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var members = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Engine.IsSerialized));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    // Prefabs (and any other asset) come from the table the start fills with Register. A TextAsset is read from
    // Engine.resourceFolder (path + ".json" or ".txt"). Missing art and sound are blank placeholders named by their path
    // (textures and sprites 100x100), the same object for the same path.
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        // A GameObject becomes a prefab: outside the scene (no lifecycle), active, so its copies are active.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.isAsset = true;
                go.SetActiveSilently(true);
            }
            registered[path] = asset;
        }

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out var asset)) return asset as T;
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt" })
                {
                    string file = Path.Combine(Engine.resourceFolder, path + ext);
                    if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            string kind = typeof(T) == typeof(Sprite) ? "sprite" : typeof(T) == typeof(AudioClip) ? "audio"
                : typeof(T) != typeof(Object) && typeof(T).IsAssignableFrom(typeof(Texture2D)) ? "texture" : null;
            // Unity's Resources.Load gives null for any path with no asset; here only types other
            // than sprite, audio clip and texture do.
            if (kind == null) return null;
            if (!placeholders.TryGetValue(kind + ":" + path, out var placeholder))
            {
                var texture = new Texture2D(100, 100) { name = path };
                placeholder = kind == "sprite" ? Sprite.Create(texture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f))
                    : kind == "audio" ? new AudioClip() : (Object)texture;
                placeholder.name = path;
                placeholders[kind + ":" + path] = placeholder;
            }
            return (T)placeholder;
        }

        // The registered assets of that type under the folder, by path.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return registered.Where(p => p.Key.StartsWith(path + "/") && p.Value is T).OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => (T)p.Value).ToArray();
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Takes the size from a PNG header; other data gives false and an 8x8 texture, as the engine does.
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            // Only a PNG header is read, so JPG data, which Unity also loads, gives false and an
            // 8x8 size here.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
            }
            bool ok = w > 0 && h > 0;
            width = ok ? w : 8;
            height = ok ? h : 8;
            return ok;
        }

        static int BigEndian(byte[] data, int at, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = value << 8 | data[at + i];
            return value;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture and pivot are not kept; only the rect is. Unity's sprite carries its
            // texture and pivot.
            return new Sprite { rect = rect };
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Nothing is heard: a clip "plays" for its length (forever when looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool mute;
        bool playing;
        double startTime;

        public bool isPlaying { get { return playing && clip != null && (loop || Engine.time < startTime + clip.length); } }

        public void Play()
        {
            playing = true;
            startTime = Engine.time;
        }

        public void Stop() { playing = false; }

        /// <summary>
        /// Does nothing in this stub; in Unity the clip plays once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub; Unity sets the trigger parameter for the animator's state
        /// machine.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public float orthographicSize = 5;

        public Camera() { all.Add(this); }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first camera on an active object.
        public static Camera main { get { return all.FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy); } }
    }
}
