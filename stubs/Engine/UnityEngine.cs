// Stand-in for the Unity engine (namespace UnityEngine): only the types and members the scripts
// call. Scenes are not rebuilt; Runtime.cs does the player's part (frames, coroutines, timers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        public string name { get { return objectName ?? GetType().Name; } set { objectName = value; } }
        internal bool destroyed;

        public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null);
            if (original is Component c) return c.gameObject.Clone(null).GetComponent(c.GetType());
            // Any other Object comes back as the same instance, not a copy; Unity's Instantiate
            // clones whatever Object it is given.
            return original;
        }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here. The object is flagged, unregistered and drops out
            // of the next Update immediately, with no OnDisable or OnDestroy call. Unity delays
            // destruction to the end of the current frame and calls those messages.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; Runtime.Forget(c); }
        }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly RectTransform transform;
        public bool activeSelf { get; private set; } = true;
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
        }

        /// <summary>
        /// Only the flag changes. Update, timers and coroutines keep running on an inactive object
        /// and its children, unlike Unity, which stops an inactive object's behaviours.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        /// <summary>Gives the object's component of that type, adding one on first ask when the type is concrete.</summary>
        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c));
            if (found != null || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return found;
            // A missing concrete component is created and attached here, running Awake and
            // OnEnable if it is a script. Unity's GetComponent returns null instead, so a script's
            // null check on a concrete type never sees null in this stub.
            return AddComponent(type);
        }

        /// <summary>The components the object holds now, adding none.</summary>
        public T[] GetComponents<T>() where T : class { return components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Runtime.FillFields(c);
            if (c is MonoBehaviour mb) Runtime.Register(mb);
            return c;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.activeSelf = activeSelf;
            copy.transform.CopyFrom(transform);
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component cc = c.CloneFor(copy);
                copy.components.Add(cc);
                if (cc is MonoBehaviour mb) Runtime.Register(mb);
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.Clone(copy.transform);
            if (parent != null) copy.transform.SetParent(parent, false);
            return copy;
        }

        internal void DestroyTree()
        {
            destroyed = true;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
            transform.SetParent(null);
            foreach (Component c in components) { c.destroyed = true; Runtime.Forget(c); }
        }
    }

    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        /// <summary>
        /// The name is copied once, when the component is attached, so renaming the GameObject
        /// later leaves its components with the old name. In Unity a component's name is always its
        /// GameObject's name.
        /// </summary>
        internal void Attach(GameObject go) { owner = go; name = go.name; }

        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        internal virtual Component CloneFor(GameObject go)
        {
            Component c = (Component)MemberwiseClone();
            c.owner = go;
            return c;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only changes the flag. Unity also calls OnEnable or OnDisable; this stub
        /// calls neither.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitingOn;
        internal int yieldFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override Component CloneFor(GameObject go)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneFor(go);
            copy.started = false;
            return copy;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { Runtime.AddTimer(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.AddTimer(this, methodName, time, repeatRate); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 position;
        public int childCount { get { return children.Count; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        /// <summary>
        /// worldPositionStays is ignored and position is left as it was. In Unity, passing true
        /// keeps the world position by adjusting the local one.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        public void Translate(float x, float y, float z) { position = new Vector3(position.x + x, position.y + y, position.z + z); }
        internal virtual void CopyFrom(Transform other) { position = other.position; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            RectTransform r = (RectTransform)other;
            sizeDelta = r.sizeDelta;
            anchoredPosition = r.anchoredPosition;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

        public float this[int index]
        {
            get { switch (index) { case 0: return r; case 1: return g; case 2: return b; case 3: return a; default: throw new IndexOutOfRangeException(); } }
            set { switch (index) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException(); } }
        }

        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public enum KeyCode { None, Escape }
    public enum FontStyle { Normal, Bold }
    public enum RuntimePlatform { LinuxPlayer, WindowsEditor, OSXEditor, WindowsPlayer, OSXPlayer, Android }
    public enum UserAuthorization { WebCam }
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public static class Debug
    {
        public static void Log(object message) { Runtime.Log(Convert.ToString(message)); }
        public static void LogError(object message) { Runtime.Log("ERROR: " + message); }
    }

    public static class Time
    {
        /// <summary>
        /// This is a fixed 1/60 s however long a frame really takes. Unity measures the time since
        /// the last frame.
        /// </summary>
        public static float deltaTime { get { return Runtime.FrameTime; } }
        public static int frameCount { get { return Runtime.FrameCount; } }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        /// <summary>
        /// NextDouble gives values in [0, 1), so 1 never comes out, while Unity's Random.value can
        /// return 1.
        /// </summary>
        public static float value { get { return (float)source.NextDouble(); } }
    }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    /// <summary>The stand-in GPS: off, or on at the position the person sets.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get { return Runtime.GpsOn; } }
        /// <summary>
        /// Reports Running as soon as GpsOn is set, even before Start and with no Initializing
        /// phase, unlike Unity; Start here ignores the accuracy and does nothing.
        /// </summary>
        public LocationServiceStatus status { get { return Runtime.GpsOn ? LocationServiceStatus.Running : LocationServiceStatus.Stopped; } }
        public LocationInfo lastData { get { return new LocationInfo { latitude = Runtime.GpsLatitude, longitude = Runtime.GpsLongitude }; } }
        public void Start(float desiredAccuracyInMeters) { }
    }

    public static class Input
    {
        public static readonly LocationService location = new LocationService();
        public static bool GetKey(KeyCode key) { return key != KeyCode.None && Runtime.HeldKey == key; }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    values = new Dictionary<string, object>();
                    loadedFrom = file;
                    if (File.Exists(file))
                        foreach (var p in Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)).Properties())
                            values[p.Name] = p.Value.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (object)(int)p.Value : (string)p.Value;
                }
                return values;
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(values, Newtonsoft.Json.Formatting.Indented));
        }

        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty; }
        public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        /// <summary>
        /// Each SetString, SetInt and DeleteKey rewrites the whole file at once. Unity keeps
        /// changes in memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; Save(); }
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Runtime.DataPath; } }
        /// <summary>
        /// Always LinuxPlayer, whatever machine runs the stub.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void LoadLevel(string name) { Runtime.LoadLevel(name); }
        public static void OpenURL(string url) { Runtime.OpenURL(url); }
        public static void Quit() { Runtime.Quit(); }
        /// <summary>
        /// Always true; nothing is asked or checked, unlike Unity, which reports the permission
        /// actually granted.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
    }

    public class Material
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public abstract class Renderer : Component
    {
        public Material material = new Material();
        internal override Component CloneFor(GameObject go)
        {
            Renderer r = (Renderer)base.CloneFor(go);
            r.material = new Material { color = material.color, mainTexture = material.mainTexture };
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Pixels in memory; EncodeToPNG and LoadImage read and write real PNG.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// Does nothing, since the pixels live only in this array. Unity's Apply uploads them to
        /// the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
                for (int ch = 0; ch < 4; ch++)
                    rgba[i * 4 + ch] = (byte)Math.Round(Math.Clamp(pixels[i][ch], 0f, 1f) * 255);
            return Png.Encode(width, height, rgba);
        }

        public bool LoadImage(byte[] data)
        {
            // Only PNG data that Png.TryDecode accepts loads here. Unity's LoadImage also reads
            // JPG.
            if (!Png.TryDecode(data, out int w, out int h, out byte[] rgba)) return false;
            width = w;
            height = h;
            pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color(rgba[i * 4] / 255f, rgba[i * 4 + 1] / 255f, rgba[i * 4 + 2] / 255f, rgba[i * 4 + 3] / 255f);
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // rect, pivot and pixelsPerUnit are ignored; the sprite keeps only the texture and a
            // name built from its size.
            return new Sprite { texture = texture, name = "picture " + texture.width + "x" + texture.height };
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    /// <summary>The stand-in camera device: one camera that delivers plain grey frames.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Stand-in Camera" } }; } }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// The device name and frame rate are ignored, and the requested size is taken as is. Unity
        /// uses the closest size the camera supports.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            width = requestedWidth;
            height = requestedHeight;
        }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Returns grey frames of the requested size whether or not Play was called.
        /// </summary>
        public Color[] GetPixels() { return Enumerable.Repeat(Color.grey, width * height).ToArray(); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
        readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> {
                    { "Content-Type", files.Count > 0 ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
                MemoryStream ms = new MemoryStream();
                void Write(string s) { byte[] b = System.Text.Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                    Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>A web request done for real over HTTP (or a file:// read); finished when isDone.</summary>
    public class WWW : IDisposable
    {
        readonly Task<(byte[] body, string error)> task;
        Texture2D loadedTexture;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Runtime.Track(Fetch(url, postData, headers));
        }

        static async Task<(byte[], string)> Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string file = Uri.UnescapeDataString(url.Substring(7));
                    return File.Exists(file) ? (File.ReadAllBytes(file), null) : (new byte[0], "Couldn't open file " + file);
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    if (headers != null && headers.TryGetValue("Content-Type", out string type))
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                using HttpResponseMessage response = await Runtime.Http.SendAsync(request);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        public bool isDone { get { if (task.IsCompleted) Runtime.Observed(task); return task.IsCompleted; } }
        /// <summary>
        /// Only ever 0 or 1, never the fraction Unity reports while a download is under way.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return isDone ? task.Result.body : new byte[0]; } }
        public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(task.Result.body) : string.Empty; } }
        public string error { get { return isDone ? task.Result.error : null; } }

        public Texture2D texture
        {
            get
            {
                if (loadedTexture == null && isDone && error == null)
                {
                    Texture2D t = new Texture2D(2, 2);
                    if (t.LoadImage(bytes)) loadedTexture = t;
                }
                return loadedTexture;
            }
        }

        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
        /// <summary>
        /// Does nothing, so an unfinished request keeps running; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
