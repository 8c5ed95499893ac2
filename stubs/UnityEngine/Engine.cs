// Stand-in for the Unity engine's player loop and its static services (Time, Input, Resources, Application,
// Screen, QualitySettings, RenderSettings, GUI, Debug): Unity cannot be had here. EngineLoop is the engine's
// side: it holds the scene, delivers the Unity messages, runs coroutines and frames, and is what a host
// (the start, the tests) drives; the rest are the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static HashSet<string> buttonsDown = new HashSet<string>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;
        public static bool quitRequested;
        public static TextWriter log = Console.Out;

        // Every GameObject of the scene, in the order it was made.
        public static IEnumerable<GameObject> Scene { get { return objects.Where(g => !g.destroyed); } }

        // Takes an object out of the scene: a prefab or other asset, reached only by reference or Resources.Load.
        public static T MakeAsset<T>(T obj) where T : Object
        {
            if (obj is GameObject go)
            {
                objects.Remove(go);
                foreach (Transform c in go.transform.children) MakeAsset(c.gameObject);
            }
            return obj;
        }
        public static void AddResource(string path, Object obj) { resources[path] = MakeAsset(obj); }
        public static void Press(string button) { buttonsDown.Add(button); }
        public static void Move(string axis, float value) { axes[axis] = value; }

        // The scene has loaded: its active objects are enabled.
        public static void Loaded() { foreach (GameObject g in objects.ToList()) if (g.transform.parent == null) g.Enable(); }

        public static void Clear()
        {
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); resources.Clear(); buttonsDown.Clear(); axes.Clear(); started.Clear();
            fixedAccumulator = 0; Time.time = 0; quitRequested = false;
            Random.Seed();
            Physics.contacts.Clear();
            Physics.lastPositions.Clear();
        }

        static MethodInfo Find(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type b = t; b != null && m == null; b = b.BaseType)
                m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        // Calls a message method by name as the engine does; what it throws is logged and the frame goes on.
        internal static bool Message(Component c, string name, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                if (m.GetParameters().Length == 1 && arg == null && m.GetParameters()[0].ParameterType.IsValueType)
                    args[0] = Activator.CreateInstance(m.GetParameters()[0].ParameterType);
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        static IEnumerable<Behaviour> Live()
        {
            foreach (GameObject g in objects.ToList())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToList())
                        if (c is Behaviour b && b.enabled && !b.destroyed) yield return b;
        }

        // A script made during the frame starts before its first update, as in Unity.
        static void Broadcast(string name)
        {
            foreach (Behaviour b in Live())
                if (b.gameObject.activeInHierarchy && b.enabled)
                {
                    if (b is MonoBehaviour && started.Add(b)) Message(b, "Start");
                    Message(b, name);
                }
        }

        // One frame: Start for new scripts, FixedUpdate and physics at the fixed step, Update, coroutines, LateUpdate.
        public static void Frame(float dt)
        {
            Time.time += dt;
            foreach (Behaviour b in Live())
                if (b is MonoBehaviour && started.Add(b)) Message(b, "Start");
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            Broadcast("Update");
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && Time.time >= co.wakeAt - 1e-6f) Advance(co);
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            // OnGUI is called once per frame here, unlike Unity, which can call it several times a
            // frame, once for each GUI event.
            Broadcast("OnGUI");
            buttonsDown.Clear();
            axes.Clear();
            foreach (var d in pendingDestroy.ToList())
                if (Time.time >= d.at - 1e-6f) { pendingDestroy.Remove(d); Kill(d.obj); }
        }

        public static void Run(float seconds) { for (float t = 0; t < seconds - 1e-6f; t += Time.fixedDeltaTime) Frame(Time.fixedDeltaTime); }

        public static void Quit() { Broadcast("OnApplicationQuit"); }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToList()) Kill(c.gameObject);
                foreach (Component c in g.components) c.destroyed = true;
                g.transform.SetParentRaw(null);
                objects.Remove(g);
            }
            else if (o is Component c && !(c is Transform)) c.gameObject.components.Remove(c);
            o.destroyed = true;
        }

        // Runs a coroutine to its next yield; a WaitForSeconds puts it to sleep, null waits a frame.
        internal static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (y is Coroutine other && !other.done) { co.wakeAt = Time.time; return; }
                co.wakeAt = Time.time + (y is WaitForSeconds w ? w.seconds : 1e-4f);
                return;
            }
            co.done = true;
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
    }

    internal static class Debug
    {
        public static void Log(object message) { EngineLoop.log.WriteLine(message); }
        public static void LogError(object message) { EngineLoop.log.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { EngineLoop.log.WriteLine("Exception: " + e); }
    }

    public static class Input
    {
        public static bool GetButtonDown(string buttonName) { return EngineLoop.buttonsDown.Contains(buttonName); }
        public static float GetAxis(string axisName) { return EngineLoop.axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool anyKeyDown { get { return EngineLoop.buttonsDown.Count > 0; } }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which reports the number of fingers touching the
        /// screen.
        /// </summary>
        public static int touchCount { get { return 0; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return EngineLoop.resources.TryGetValue(path, out Object o) ? o : null; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which frees assets that nothing references any
        /// more.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string p = System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                           ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "NavalGame");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        // The data files shipped beside the program.
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Only logs the address in this stub, unlike Unity, which opens it in the system's
        /// browser.
        /// </summary>
        public static void OpenURL(string url) { EngineLoop.log.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only sets a flag for the host in this stub, unlike Unity, which shuts the player down.
        /// </summary>
        public static void Quit() { EngineLoop.quitRequested = true; }
    }

    public enum ScreenOrientation { LandscapeLeft, AutoRotation }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 800 here, unlike Unity, which reports the real
        /// window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 800;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static int vSyncCount;
        public static int antiAliasing;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public static class GUI
    {
        /// <summary>
        /// Always false and draws nothing in this stub, unlike Unity, which draws the button and
        /// returns true on the frame it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }
}
