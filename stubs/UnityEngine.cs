// Stand-in for the Unity engine, which is the host of these scripts and is not rebuilt here.
// It holds only what the scripts and the host program call: objects with components, a
// translation-only transform hierarchy, a frame loop (Awake, Start, Update, coroutines, tweens),
// scene loading from builders the host registers, scaled time, key input and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Destroyed objects compare equal to null, as in Unity.
        private static bool IsNull(Object o)
        {
            return o is null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // On an object that has a parent, this stub marks the topmost root as kept, so the
            // whole hierarchy survives scene loads. Unity's DontDestroyOnLoad works only on root
            // objects and their components.
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.keep = true;
        }

        public static void DestroyImmediate(Object target)
        {
            if (IsNull(target)) return;
            if (target is GameObject go)
            {
                go.Destroy();
            }
            else if (target is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                target.destroyed = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(null);
            // Instantiate of a component or any non-GameObject throws in this stub. Unity also
            // copies a component along with its whole object.
            throw new NotSupportedException("Instantiate takes a GameObject here");
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool active = true;

        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool isRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = isRect ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform)) AddComponent(type);
            }
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.FlushAwake();
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            Engine.FlushAwake();
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal void Destroy()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).gameObject.Destroy();
            }
            transform.SetParent(null);
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            Engine.objects.Remove(this);
        }

        // A copy with copies of every component and child, as Instantiate makes.
        internal GameObject Clone(Transform parent)
        {
            // Copies are attached without AddComponent, so their Awake waits for the next
            // FlushAwake: the next RunFrame, SetActive(true) or AddComponent. Unity runs Awake
            // inside Instantiate when the copy is active.
            GameObject copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.active = active;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.eulerAngles = transform.eulerAngles;
            if (transform is RectTransform rect) ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(cc, f.GetValue(c));
                    }
                }
                copy.Attach(cc);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            if (co.Step()) Engine.coroutines.Add(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal double waitUntil;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Runs to the next yield; false when the routine has ended.
        internal bool Step()
        {
            lastFrame = Engine.frameCount;
            if (!routine.MoveNext()) return false;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            // Any yield other than WaitForSeconds, a yielded Coroutine included, resumes one frame
            // later here. Unity waits for a yielded Coroutine to finish.
            waitUntil = wait == null ? 0 : Engine.time + wait.seconds;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            // World position here is the parent's world position plus the local offset, with no
            // parent scale or rotation applied. Unity's Transform applies both.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        // Only the angle around z is kept, which is all a 2D game turns.
        public Vector3 right
        {
            set { eulerAngles = new Vector3(0, 0, (float)Math.Atan2(value.y, value.x) * Mathf.Rad2Deg); }
        }

        public Vector3 up
        {
            set { eulerAngles = new Vector3(0, 0, (float)Math.Atan2(-value.x, value.y) * Mathf.Rad2Deg); }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            position = world;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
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

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return string.Format("({0:0.##}, {1:0.##})", x, y); }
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

        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public override string ToString() { return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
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

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }

    public static class Random
    {
        internal static System.Random source = new System.Random();

        // Seeds the generator, so that what follows draws the same numbers every time.
        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max is never returned. Unity's float Range includes
            // max.
            return min + (float)source.NextDouble() * (max - min);
        }

        // The int form leaves max out, as Unity's does.
        public static int Range(int min, int max)
        {
            return max <= min ? min : source.Next(min, max);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Each RunFrame advances a fixed 1/60 s times timeScale. Unity measures the real time the
        /// frame took.
        /// </summary>
        public const float frameSeconds = 1f / 60f;

        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Engine.time; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 by 1920 here. Unity reports the real display or window.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout;
    }

    public enum KeyCode
    {
        None,
        Escape,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && Engine.keyDown == key;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class AsyncOperation
    {
        internal readonly string sceneName;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }

        internal AsyncOperation(string sceneName)
        {
            this.sceneName = sceneName;
        }
    }

    public static class Application
    {
        public static int targetFrameRate;

        public static string persistentDataPath
        {
            get
            {
                // The path comes from an environment variable, or else a folder under local
                // application data, and is created on every read. Unity gives a fixed per-platform
                // path.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TapGame");
                }
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name)
        {
            LoadLevelAsync(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(name);
        }

        public static void Quit()
        {
            // This only logs and sets Engine.quit for the host to act on. Frames keep running
            // until the host stops calling RunFrame.
            Debug.Log("Application.Quit");
            Engine.quit = true;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened here, only logged. Unity hands the URL to the system.
            Debug.Log("OpenURL " + url);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // The first enabled Camera on an active object in creation order counts as main
                // here. Unity picks the camera tagged MainCamera.
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        // An orthographic view: the screen's height spans twice the size in world units.
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float unit = orthographicSize / (Screen.height * 0.5f);
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (point.x - Screen.width * 0.5f) * unit, eye.y + (point.y - Screen.height * 0.5f) * unit, eye.z + point.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        // No sound device here: playing is not heard.
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum TextAnchor
    {
        UpperCenter,
    }

    /// <summary>
    /// The host's side of the stand-in: scene builders, the frame loop, key presses and a fresh
    /// start.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static AsyncOperation pendingLoad;
        private static bool building;
        internal static double time;
        internal static int frameCount;
        internal static KeyCode keyDown;

        public static bool quit;
        public static string sceneName { get; private set; }

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        public static bool IsKept(GameObject go)
        {
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            return root.gameObject.keep;
        }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        // Destroys every object and clears what the last game left, as a new process would.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null) go.Destroy();
            }
            coroutines.Clear();
            DG.Tweening.TweenManager.tweens.Clear();
            pendingLoad = null;
            time = 0;
            frameCount = 0;
            quit = false;
            keyDown = KeyCode.None;
            Time.timeScale = 1f;
            Time.deltaTime = 0;
            Random.source = new System.Random();
            GoogleMobileAd.ResetStandIn();
            SupersonicEvents.ResetStandIn();
            UM_InAppPurchaseManager.ResetStandIn();
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) go.Destroy();
            }
            sceneName = name;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            FlushAwake();
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            pendingLoad = new AsyncOperation(name);
            return pendingLoad;
        }

        public static void PressKey(KeyCode key)
        {
            keyDown = key;
        }

        // Awake for every component that is on an active object and has not had it.
        internal static void FlushAwake()
        {
            if (building) return;
            foreach (Component c in Behaviours())
            {
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
            }
        }

        private static List<Component> Behaviours()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour) list.Add(c);
                }
            }
            return list;
        }

        private static bool Runs(Component c)
        {
            return !c.destroyed && c.awoken && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Awake, Start and Update are the only messages this stub sends. Unity also sends
        /// OnEnable, OnDisable, OnDestroy, LateUpdate and others, so scripts relying on them get no
        /// call here.
        /// </summary>
        private static void Call(Component c, string message)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(c, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return;
                }
            }
        }

        public static void RunFrame()
        {
            FlushAwake();
            frameCount++;
            Time.deltaTime = Time.frameSeconds * Time.timeScale;
            time += Time.deltaTime;

            List<Component> behaviours = Behaviours();
            foreach (Component c in behaviours)
            {
                if (Runs(c) && !c.started)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (Component c in behaviours)
            {
                if (Runs(c) && c.started) Call(c, "Update");
            }

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                }
                else if (co.lastFrame != frameCount && time >= co.waitUntil && !co.Step())
                {
                    coroutines.Remove(co);
                }
            }

            DG.Tweening.TweenManager.Step(Time.deltaTime);
            keyDown = KeyCode.None;

            // A scene requested during a frame loads only after that frame's updates, coroutines
            // and tweens. A second request before then replaces the first.
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                AsyncOperation load = pendingLoad;
                pendingLoad = null;
                LoadScene(load.sceneName);
                load.isDone = true;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestLoad(sceneName);
        }
    }
}
