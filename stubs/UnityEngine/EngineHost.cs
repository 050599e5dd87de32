// Stand-in for Unity's player loop and its static services: EngineHost is the host's part (frame
// step, input, rendering and collision calls, scene loading, reset); Time, Input, Application,
// Screen and Debug read what it keeps; coroutines and their yield instructions run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
    public static class EngineHost {
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool inStep, loadPending;
        static string dataPath;
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        public static Action SceneLoader;

        public static string DataPath {
            get { return dataPath ?? Directory.GetCurrentDirectory(); }
            set { dataPath = value; PlayerPrefs.Forget(); }
        }

        public static void Step(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            inStep = true;
            foreach (Component c in Snapshot())
                if (c is MonoBehaviour b && !b.started && b.live) { b.started = true; Send(b, "Start"); }
            foreach (Component c in Snapshot())
                if (c is MonoBehaviour b && b.started && b.live) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame != Time.frameCount && Time.time >= c.until && (c.waitFor == null || c.waitFor.done)) Resume(c);
            coroutines.RemoveAll(c => c.done);
            foreach (Component c in Snapshot()) {
                if (c is Animation a && a.live) a.Advance(deltaTime);
                else if (c is ParticleSystem p && !p.destroyed && p.gameObject.activeInHierarchy) p.Advance(deltaTime);
            }
            inStep = false;
            if (loadPending) LoadScene();
            Input.down.Clear();
            Input.up.Clear();
        }

        public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
        public static void KeyUp(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }
        public static void MouseDown(int button) { KeyDown(KeyCode.Mouse0 + button); }
        public static void MouseUp(int button) { KeyUp(KeyCode.Mouse0 + button); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
        public static void ClearAxis(string axisName) { Input.axes.Remove(axisName); }

        public static void Render(Camera camera, RenderTexture source, RenderTexture destination) {
            SendAll(camera.gameObject, "OnRenderImage", source, destination);
        }

        public static void ParticleCollision(ParticleSystem system, GameObject other, Vector3 intersection) {
            system.collisions.Add((other, new ParticleSystem.CollisionEvent { intersection = intersection }));
            SendAll(system.gameObject, "OnParticleCollision", other);
            system.collisions.Clear();
        }

        public static void Reset() {
            DestroyAll();
            Time.deltaTime = Time.time = 0;
            Time.frameCount = 0;
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.axes.Clear();
            Input.mousePosition = Vector3.zero;
            loadPending = false;
            RenderSettings.fog = false;
            RenderTexture.active = null;
            Application.targetFrameRate = -1;
            Random.Seed();
            PlayerPrefs.Forget();
        }

        internal static void LoadScene() {
            loadPending = false;
            DestroyAll();
            SceneLoader?.Invoke();
        }

        static void DestroyAll() {
            foreach (GameObject g in GameObject.all.ToArray()) if (g.transform.parent == null) Object.Destroy(g);
            coroutines.Clear();
        }

        static List<Component> Snapshot() {
            List<Component> list = new List<Component>();
            foreach (GameObject g in GameObject.all) list.AddRange(g.components);
            return list;
        }

        static void SendAll(GameObject g, string name, params object[] args) {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.live) Send(b, name, args);
        }

        // Calls a message by name on a script: the most derived declaration with that many parameters,
        // private ones in base classes included. A message that returns an IEnumerator runs as a coroutine.
        internal static void Send(MonoBehaviour b, string name, params object[] args) {
            (Type, string, int) key = (b.GetType(), name, args.Length);
            if (!messages.TryGetValue(key, out MethodInfo method)) {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == name && m.GetParameters().Length == args.Length);
                messages[key] = method;
            }
            if (method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine) b.StartCoroutine(routine);
        }

        internal static void Resume(Coroutine c) {
            c.frame = Time.frameCount;
            if (!c.routine.MoveNext()) { c.done = true; return; }
            object current = c.routine.Current;
            // For WaitForEndOfFrame, null or any other value, until is set to 0 and waitFor to
            // null, so the routine resumes in the next Step, after Update. Unity resumes a
            // WaitForEndOfFrame at the end of the same frame.
            c.until = current is WaitForSeconds w ? Time.time + w.seconds : 0;
            c.waitFor = current as Coroutine;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float until;
        internal Coroutine waitFor;
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Horizontal and Vertical follow the arrow keys unless the host has set them.
        public static float GetAxis(string axisName) {
            if (axes.TryGetValue(axisName, out float value)) return value;
            // Here only the arrow keys count, and the value jumps straight between -1, 0 and 1.
            // Unity's default axes also read the WASD keys and ease toward their target value.
            if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
            if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
            // Any other axis the host has not set gives 0 here. Unity throws for an axis name that
            // is not set up in its input settings.
            return 0;
        }
    }

    public static class Application {
        public static int targetFrameRate { get; set; } = -1;
        public static int loadedLevel { get { return 0; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return EngineHost.DataPath; } }

        // Inside a frame the load waits for the frame's end; outside one it happens at once.
        public static void LoadLevel(int index) {
            // The index is ignored here. Every load destroys all root objects and calls
            // SceneLoader, and loadedLevel stays 0. Unity loads the level with the given index and
            // reports that index afterwards.
            if (EngineHost.inStep) EngineHost.loadPending = true;
            else EngineHost.LoadScene();
        }
    }

    public static class Screen {
        /// <summary>
        /// The screen size is fixed at 1024 by 576, whatever the window. Camera.aspect and
        /// ScreenToWorldPoint depend on these numbers, whereas Unity reports the real size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 576; } }
    }

    public static class Debug {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        /// <summary>
        /// Warnings and errors are written to standard output exactly as Log writes, with nothing
        /// to mark their kind. Unity's log records each message's type.
        /// </summary>
        public static void LogWarning(object message) { Console.Out.WriteLine(message); }
        public static void LogError(object message) { Console.Out.WriteLine(message); }
    }
}
