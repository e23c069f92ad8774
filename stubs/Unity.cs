// Stand-in for the Unity engine (UnityEngine, .UI, .SceneManagement, .Networking), which is not rebuilt:
// scene objects, the frame loop, PlayerPrefs, web requests, a blank renderer and the Android device,
// with only the members that the game's scripts call. Engine is the host's side of it: scene builders,
// running frames until nothing waits, and a reset for a fresh start.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace SimpleJSON { }

namespace UnityEngine.SocialPlatforms { }

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. A scene load takes effect at the next frame: every object but those kept by
    /// DontDestroyOnLoad is destroyed, the registered builder makes the new scene, then its Awake and
    /// OnEnable run. Each frame: Start for new scripts, Update, the main-thread queue, the waits, and
    /// the waits for the end of the frame. An exception in a script is logged and the frame goes on.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string Scene { get; private set; }
        public static float Time { get; private set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static string sceneToLoad;
        static readonly List<Func<bool>> waiting = new List<Func<bool>>();
        static readonly List<Func<bool>> endOfFrame = new List<Func<bool>>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void RunUntilIdle()
        {
            do
            {
                Frame();
            } while (waiting.Count > 0 || endOfFrame.Count > 0 || !mainThread.IsEmpty || sceneToLoad != null || Scripts().Any(m => !m.started));
        }

        /// <summary>Forgets every object and wait, as a new start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
            }
            objects.Clear();
            waiting.Clear();
            endOfFrame.Clear();
            mainThread.Clear();
            sceneToLoad = null;
            Scene = null;
            Time = 0;
        }

        static void Frame()
        {
            Time += 0.05f;
            if (sceneToLoad != null)
            {
                LoadScene();
            }
            foreach (MonoBehaviour m in Scripts().Where(m => !m.started).ToList())
            {
                m.started = true;
                Call(m, "Start");
            }
            foreach (MonoBehaviour m in Scripts().ToList())
            {
                Call(m, "Update");
            }
            Action queued;
            for (int n = mainThread.Count; n > 0 && mainThread.TryDequeue(out queued); n--)
            {
                Action action = queued;
                Wait(() => { action(); return true; });
            }
            RunWaits(waiting);
            RunWaits(endOfFrame);
        }

        static void LoadScene()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList())
            {
                Destroy(g);
            }
            int first = objects.Count;
            building = true;
            Scenes[name]();
            building = false;
            List<MonoBehaviour> fresh = objects.Skip(first).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            fresh.ForEach(Awake);
            fresh.ForEach(m => Call(m, "OnEnable"));
            Scene = name;
            Debug.Log("Scene " + name + " loaded at " + Time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "s");
        }

        static IEnumerable<MonoBehaviour> Scripts()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());
        }

        static void RunWaits(List<Func<bool>> list)
        {
            List<Func<bool>> now = list.ToList();
            list.Clear();
            foreach (Func<bool> wait in now)
            {
                bool done = true;
                try
                {
                    done = wait();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
                if (!done)
                {
                    list.Add(wait);
                }
            }
        }

        /// <summary>Polled once a frame until it returns true.</summary>
        internal static void Wait(Func<bool> until)
        {
            waiting.Add(until);
        }

        /// <summary>Runs in the next frame; may be called from any thread.</summary>
        internal static void Post(Action action)
        {
            mainThread.Enqueue(action);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner == null)
            {
                return;
            }
            try
            {
                if (!routine.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                return;
            }
            (routine.Current is WaitForEndOfFrame ? endOfFrame : waiting).Add(() => { Resume(owner, routine); return true; });
        }

        internal static void Awake(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
        }

        /// <summary>Calls a script's method by name, public or not, if it has one.</summary>
        internal static void Call(MonoBehaviour m, string method, params object[] args)
        {
            MethodInfo info;
            if (!methods.TryGetValue((m.GetType(), method), out info))
            {
                info = methods[(m.GetType(), method)] = m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                info?.Invoke(m, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            Debug.Log(e is AggregateException ? e.InnerException : e);
        }

        internal static List<GameObject> Tree(GameObject g)
        {
            List<GameObject> tree = new List<GameObject> { g };
            foreach (Transform child in g.transform.children)
            {
                tree.AddRange(Tree(child.gameObject));
            }
            return tree;
        }

        internal static void Destroy(GameObject g)
        {
            foreach (GameObject o in Tree(g))
            {
                o.destroyed = true;
                objects.Remove(o);
            }
        }
    }

    /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
#pragma warning disable CS0660, CS0661
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool IsDestroyed { get { return destroyed; } }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject)
            {
                Engine.Destroy((GameObject)obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(Alive(a), Alive(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static Object Alive(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed ? null : o;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Scripts that become active get Awake (the first time) and OnEnable; those that stop, OnDisable.</summary>
        public void SetActive(bool value)
        {
            List<GameObject> tree = Engine.Tree(this);
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            active = value;
            for (int i = 0; i < tree.Count && !Engine.building; ++i)
            {
                if (tree[i].activeInHierarchy != before[i])
                {
                    foreach (MonoBehaviour m in tree[i].components.OfType<MonoBehaviour>().ToList())
                    {
                        if (before[i])
                        {
                            Engine.Call(m, "OnDisable");
                        }
                        else
                        {
                            Engine.Awake(m);
                            Engine.Call(m, "OnEnable");
                        }
                    }
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null && !Engine.building && activeInHierarchy)
            {
                Engine.Awake(script);
                Engine.Call(script, "OnEnable");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return transform is T ? (T)(object)transform : components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>The host's look-up: by name, by path, or by the end of a path; inactive objects too.</summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(g => g.name == name || ("/" + PathOf(g)).EndsWith("/" + name));
        }

        static string PathOf(GameObject g)
        {
            return g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(m, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        internal override bool IsDestroyed { get { return gameObject.destroyed; } }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
        }

        /// <summary>Calls the method by name after that many simulated seconds, unless the object is gone.</summary>
        public void Invoke(string methodName, float time)
        {
            float due = Engine.Time + time;
            Engine.Wait(() =>
            {
                if (Engine.Time < due)
                {
                    return false;
                }
                if (this != null)
                {
                    Engine.Call(this, methodName);
                }
                return true;
            });
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class WaitForEndOfFrame { }

    public class AsyncOperation { }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string file;

        static Store Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    store = File.Exists(path) ? JsonUtility.FromJson<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Prefs.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Prefs.strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.strings.Remove(key);
            Save();
        }

        static void Save()
        {
            File.WriteAllText(file, JsonUtility.ToJson(store));
        }
    }

    /// <summary>persistentDataPath is the folder in UNITY_PERSISTENT_DATA_PATH, else ./data.</summary>
    public static class Application
    {
        static string setting;
        static string folder;

        /// <summary>The folder is made when the setting changes, not on every read (PlayerPrefs reads it each frame).</summary>
        public static string persistentDataPath
        {
            get
            {
                string now = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "data";
                if (now != setting)
                {
                    folder = Directory.CreateDirectory(now).FullName;
                    setting = now;
                }
                return folder;
            }
        }

        public static string productName { get { return "Fidget Spinner"; } }

        public static string identifier { get { return "com.example.fidgetspinner"; } }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }
    }

    public static class Mathf
    {
        public static float Ceil(float f)
        {
            return (float)Math.Ceiling(f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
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

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    }

    /// <summary>Held as Euler angles: enough for the turns about one axis that the game makes.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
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

        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class ColorUtility
    {
        /// <summary>#RRGGBB or #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            string hex = htmlString.TrimStart('#');
            if (hex.Length == 6)
            {
                hex += "FF";
            }
            uint value;
            if (hex.Length != 8 || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out value))
            {
                return false;
            }
            color = new Color((value >> 24) / 255f, (value >> 16 & 255) / 255f, (value >> 8 & 255) / 255f, (value & 255) / 255f);
            return true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    /// <summary>The art is missing: every asset is a blank placeholder named by its path.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new()
        {
            return new T { name = path };
        }

        public static void UnloadUnusedAssets() { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.width + "x" + texture.height };
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
    }

    /// <summary>A blank image: the renderer stand-in reads no pixels, and the PNG is all black.</summary>
    public class Texture2D : Object
    {
        public readonly int width;
        public readonly int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
            {
                zlib.Write(new byte[(width * 3 + 1) * height]);
            }
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }

    /// <summary>Loads at once, from http through UnityWebRequest.MessageHandler or from a file:// path.</summary>
    public class WWW : IDisposable
    {
        public byte[] bytes;
        public string error;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                    return;
                }
                HttpResponseMessage response = Networking.UnityWebRequest.Client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>The image's size, read from its PNG header.</summary>
        public Texture2D texture
        {
            get { return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20))); }
        }

        public void Dispose()
        {
            bytes = null;
        }
    }

    /// <summary>The Android device: records each call on a Java object, and logs the activity started.</summary>
    public class AndroidJavaObject
    {
        public static AndroidJavaObject LastStarted;
        readonly string description;
        readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className)
        {
            description = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            LastStarted = (AndroidJavaObject)args[0];
            Debug.Log("Activity started: " + methodName + " " + LastStarted);
        }

        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(string) ? (T)(object)fieldName : (T)(object)new AndroidJavaObject(description + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            AndroidJavaObject result = new AndroidJavaObject(description);
            result.calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            return (T)(object)result;
        }

        public override string ToString()
        {
            return description + " { " + string.Join(", ", calls) + " }";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Real HTTP messages through System.Net.Http; the host sets MessageHandler (the game server
    /// stand-in). The exchange is done when Send returns, and a coroutine that waits on it resumes on
    /// the next frame. As in Unity, error is set only when no answer came.
    /// </summary>
    public class UnityWebRequest
    {
        public static HttpMessageHandler MessageHandler = new HttpClientHandler();

        internal static HttpClient Client { get { return new HttpClient(MessageHandler, false); } }

        readonly HttpRequestMessage request;
        public string error;
        public long responseCode;
        public DownloadHandler downloadHandler = new DownloadHandler();

        UnityWebRequest(HttpMethod method, string url, byte[] body)
        {
            request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
            }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(HttpMethod.Get, uri, null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest www = new UnityWebRequest(HttpMethod.Post, uri, formData.data);
            www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return www;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(HttpMethod.Put, uri, bodyData);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (name == "Content-Type")
            {
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(value);
            }
            else
            {
                request.Headers.TryAddWithoutValidation(name, value);
            }
        }

        public AsyncOperation Send()
        {
            try
            {
                HttpResponseMessage response = Client.Send(request);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return new AsyncOperation();
        }
    }

    public class DownloadHandler
    {
        public string text;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public Image image { get { return gameObject.GetComponent<Image>(); } }
    }

    public class InputField : MonoBehaviour
    {
        public enum InputType { Standard, Password }

        public string text = string.Empty;
        public InputType inputType;
    }

    /// <summary>Turning one on tells its group, which turns the one before it off.</summary>
    public class Toggle : MonoBehaviour
    {
        public BetterToggleGroup group;
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    if (value && group != null)
                    {
                        group.NotifyToggleOn(this);
                    }
                }
            }
        }
    }
}
