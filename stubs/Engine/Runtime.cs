// Stand-in for the Unity player loop: loads a scene by name onto a GameObject carrying the script
// of that name, fills its public engine fields as a scene's references would, and runs frames
// (Start, Update, Invoke timers, coroutines, LoadLevel at the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Runtime
    {
        /// <summary>The assemblies holding the scene scripts.</summary>
        public static Assembly[] Scripts = new Assembly[0];

        /// <summary>Scene names whose script has another name.</summary>
        public static readonly Dictionary<string, string> SceneScripts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "Intro", "LoadingLogo" }, { "DriverSignup_1", "DriverSignUp" }, { "User_Trip_selectorCancel", "User_Trip_selectCancel" } };

        public const float FrameTime = 1f / 60f;
        public static float GameTime { get; private set; }
        public static int FrameCount { get; private set; }

        public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".delivery-player");
        public static bool GpsOn;
        public static float GpsLatitude, GpsLongitude;
        public static KeyCode HeldKey;

        public static string SceneName { get; private set; }
        public static GameObject SceneObject { get; private set; }
        /// <summary>The scene's script, or null for a scene with no script in these sources.</summary>
        public static MonoBehaviour Scene { get; private set; }

        public static Action<string> LogSink;
        public static Action<string> UrlOpened;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }

        internal static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Pending> requests = new List<Pending>();
        static string pendingLevel;

        class Timer { public MonoBehaviour owner; public string method; public float due; public float repeat; }
        internal class Pending { public Task task; public bool observed; }

        internal static void Log(string message) { LogSink?.Invoke(message); }
        internal static void OpenURL(string url) { OpenedUrls.Add(url); UrlOpened?.Invoke(url); }
        internal static void Quit() { QuitRequested = true; }
        internal static void LoadLevel(string name) { pendingLevel = name; }

        /// <summary>Loads a scene now, dropping the old scene's objects, coroutines and timers.</summary>
        public static void LoadScene(string name)
        {
            pendingLevel = null;
            // Objects from the old scene are only flagged as destroyed. No OnDisable or OnDestroy
            // runs on them, though Unity calls both when a scene unloads.
            foreach (MonoBehaviour mb in behaviours) mb.destroyed = true;
            behaviours.Clear();
            coroutines.Clear();
            timers.Clear();
            lock (requests) requests.Clear();
            QuitRequested = false;
            SceneName = name;
            SceneObject = new GameObject(name);
            string scriptName = SceneScripts.TryGetValue(name, out string alias) ? alias : name;
            Type type = Scripts.SelectMany(a => a.GetTypes()).FirstOrDefault(t => typeof(MonoBehaviour).IsAssignableFrom(t) && string.Equals(t.Name, scriptName, StringComparison.OrdinalIgnoreCase));
            Scene = type == null ? null : (MonoBehaviour)SceneObject.AddComponent(type);
        }

        /// <summary>True while something is left to do: a start, a web request, a scene to load.</summary>
        public static bool Busy
        {
            get
            {
                lock (requests)
                    return pendingLevel != null || behaviours.Any(b => !b.started && b.enabled) || requests.Any(r => !r.observed);
            }
        }

        /// <summary>Runs frames until nothing waits (at least one, at most max).</summary>
        public static void Settle(int max = 600)
        {
            int n = 0;
            do { Frame(); } while (Busy && ++n < max && !QuitRequested);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        /// <summary>One frame of 1/60 s: web requests started earlier finish first, so a request takes one frame.</summary>
        public static void Frame()
        {
            Task[] open;
            lock (requests) open = requests.Select(r => r.task).Where(t => !t.IsCompleted).ToArray();
            // The frame blocks for up to 30 s until outstanding requests finish. In Unity a
            // request runs alongside frames and may span many of them.
            if (open.Length > 0) Task.WaitAll(open, TimeSpan.FromSeconds(30));

            FrameCount++;
            GameTime += FrameTime;

            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.destroyed || !mb.enabled) continue;
                if (!mb.started) { mb.started = true; Call(mb, "Start"); }
                Call(mb, "Update");
            }

            foreach (Timer t in timers.Where(t => t.due <= GameTime + 1e-4f).ToList())
            {
                if (t.repeat >= 0) t.due += Math.Max(t.repeat, FrameTime); else timers.Remove(t);
                if (!t.owner.destroyed) Call(t.owner, t.method);
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.owner.destroyed) continue;
                // Anything yielded other than a WWW resumes on the next frame, so a yielded
                // Coroutine is not waited on to finish as it would be in Unity.
                bool ready = c.waitingOn is WWW w ? w.isDone : c.yieldFrame < FrameCount;
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            timers.RemoveAll(t => t.owner.destroyed);
            HeldKey = KeyCode.None;

            if (pendingLevel != null) LoadScene(pendingLevel);
        }

        internal static void Register(MonoBehaviour mb)
        {
            if (!behaviours.Contains(mb)) behaviours.Add(mb);
            Call(mb, "Awake");
            Call(mb, "OnEnable");
        }

        internal static void Forget(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Remove(mb);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext()) { c.waitingOn = c.routine.Current; c.yieldFrame = FrameCount; }
                else c.done = true;
            }
            catch (Exception e)
            {
                c.done = true;
                Log("Exception: " + e);
            }
        }

        internal static void AddTimer(MonoBehaviour owner, string method, float delay, float repeat)
        {
            timers.Add(new Timer { owner = owner, method = method, due = GameTime + delay, repeat = repeat });
        }

        internal static Task<T> Track<T>(Task<T> task)
        {
            lock (requests) requests.Add(new Pending { task = task });
            return task;
        }

        /// <summary>Marks a finished request as seen by the script, so the player stops waiting for it.</summary>
        internal static void Observed(Task task)
        {
            lock (requests) foreach (Pending p in requests.Where(p => p.task == task)) p.observed = true;
        }

        static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method);
            if (m == null) return;
            // The return value is dropped. A Start or timer method declared as IEnumerator only
            // has its iterator created and its body never runs, whereas Unity runs Start as a
            // coroutine.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Log("Exception in " + mb.GetType().Name + "." + method + ": " + e.InnerException); }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Gives a script's empty public engine fields fresh objects named after the field.</summary>
        internal static void FillFields(Component c)
        {
            if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Runtime).Assembly) return;
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(c, new GameObject(f.Name));
                else if (f.FieldType == typeof(Sprite)) f.SetValue(c, new Sprite { name = f.Name });
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType.Assembly == typeof(Runtime).Assembly)
                    f.SetValue(c, new GameObject(f.Name).AddComponent(f.FieldType));
            }
        }
    }
}
