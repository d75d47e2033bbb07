// Stand-in for the Unity engine (UnityEngine), which cannot be had here: a plain 2D frame loop with
// the members the game's scripts call, so that they run as the engine runs them. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        // Clones the prefab with its children and components, and points references inside it at the clone's own parts.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Engine.Clone(original, map);
            clone.name = original.name + "(Clone)";
            clone.prefab = false;
            foreach (var part in map.Values.OfType<Component>().ToList())
            {
                for (Type t = part.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(part);
                        if (v is Object o && map.ContainsKey(o))
                            f.SetValue(part, map[o]);
                        else if (v is Object[] list)
                        {
                            var copy = (Object[])list.Clone();
                            for (int i = 0; i < copy.Length; i++)
                                if (copy[i] != null && map.ContainsKey(copy[i]))
                                    copy[i] = map[copy[i]];
                            f.SetValue(part, copy);
                        }
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Wake(clone);
            return clone;
        }

        public static void Destroy(GameObject obj, float t = 0)
        {
            // Takes only a GameObject and counts the delay in frames of the fixed 0.02 s step, so
            // 0.5 s is 25 frames; Unity's Destroy also takes components and measures the delay in
            // seconds.
            Engine.doomed.Add((obj, Engine.frame + (int)Math.Round(t / Time.deltaTime)));
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool active = true, prefab, destroyed;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        internal bool InPrefab { get { return prefab || transform.parent != null && transform.parent.gameObject.InPrefab; } }
        public bool activeInHierarchy
        {
            get { return active && !prefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            // Deactivating only clears the flag and sends no OnDisable, while Unity calls
            // OnDisable on the object's enabled scripts.
            active = value;
            if (value)
                Engine.Wake(this);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public bool enabled = true;
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    // Positions and turns in the plane: a rotation is an angle about z in degrees.
    public class Transform : Component
    {
        public Vector3 localPosition;
        internal float localAngle;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        float angle { get { return localAngle + (parent == null ? 0 : parent.angle); } }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Turn(localPosition, parent.angle); }
            set { localPosition = parent == null ? value : Turn(value - parent.position, -parent.angle); }
        }

        public Quaternion rotation
        {
            get { return new Quaternion { angle = angle }; }
            set { localAngle = value.angle - (parent == null ? 0 : parent.angle); }
        }

        public Vector3 right { get { return Turn(new Vector3(1, 0), angle); } }

        public void Rotate(Vector3 eulers)
        {
            // Only the z turn is applied and x and y are ignored, while Unity's Rotate applies all
            // three.
            localAngle += eulers.z;
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            double a = degrees * Math.PI / 180;
            return new Vector3((float)(v.x * Math.Cos(a) - v.y * Math.Sin(a)), (float)(v.x * Math.Sin(a) + v.y * Math.Cos(a)), v.z);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public void StartCoroutine(string methodName)
        {
            Engine.Resume(new Engine.Routine { owner = this, body = (IEnumerator)Engine.Send(this, methodName) });
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // The host's side of the engine: loads the scene from a builder and runs its frames.
    public static class Engine
    {
        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal int due;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject obj, int due)> doomed = new List<(GameObject, int)>();
        internal static int frame;
        static List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static Action builder;
        internal static bool reload;

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.InPrefab); } }

        // Prefabs are kept out of play: they never run or collide, and are found only through the fields that hold them.
        public static GameObject Prefab(GameObject g)
        {
            g.prefab = true;
            return g;
        }

        public static void Load(Action build)
        {
            builder = build;
            reload = true;
            EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
                Frame();
        }

        public static void Frame()
        {
            frame++;
            foreach (var b in Live())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            var running = Live().Where(b => b.started).ToList();
            foreach (var b in running)
                if (Runs(b))
                    Send(b, "FixedUpdate");
            Physics();
            foreach (var b in running)
                if (Runs(b))
                    Send(b, "Update");
            // A routine resumes even if its owner's object has been deactivated; Unity stops an
            // object's coroutines when it is deactivated.
            foreach (var r in routines.ToList())
                if (r.due <= frame)
                    Resume(r);
            EndFrame();
        }

        static void EndFrame()
        {
            foreach (var d in doomed.Where(d => d.due <= frame).ToList())
            {
                doomed.Remove(d);
                Remove(d.obj);
            }
            if (!reload)
                return;
            reload = false;
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            touching.Clear();
            builder();
            foreach (var o in objects.Where(o => o.transform.parent == null).ToList())
                Wake(o);
        }

        static void Remove(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            routines.RemoveAll(r => r.owner.gameObject == g);
            foreach (var c in g.transform.children)
                Remove(c.gameObject);
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Runs(Component c)
        {
            return c.enabled && c.gameObject.activeInHierarchy;
        }

        // Awake the first time an object becomes active, then OnEnable, for it and its active children.
        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy)
                return;
            // Disabled scripts get neither Awake nor OnEnable here, while Unity still calls Awake
            // on a disabled script of an active object.
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
            {
                if (!b.awake)
                {
                    b.awake = true;
                    Send(b, "Awake");
                }
                Send(b, "OnEnable");
            }
            foreach (var c in g.transform.children.ToList())
                Wake(c.gameObject);
        }

        internal static GameObject Clone(GameObject g, Dictionary<Object, Object> map)
        {
            var k = (GameObject)g.Copy();
            k.components = new List<Component>();
            map[g] = k;
            objects.Add(k);
            foreach (var c in g.components)
            {
                var kc = (Component)c.Copy();
                map[c] = kc;
                k.components.Add(kc);
            }
            k.transform = (Transform)map[g.transform];
            k.transform.children = new List<Transform>();
            k.transform.parentTransform = null;
            foreach (var child in g.transform.children)
                Clone(child.gameObject, map).transform.parent = k.transform;
            return k;
        }

        // Calls a message by name, private ones included, when the script has it.
        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m == null ? null : m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            if (!r.body.MoveNext())
                return;
            var wait = r.body.Current as WaitForSeconds;
            r.due = frame + Math.Max(1, (int)Math.Ceiling(wait == null ? 0 : wait.seconds / Time.deltaTime - 0.001));
            routines.Add(r);
        }

        static void Physics()
        {
            var colliders = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>())
                .Where(c => c.enabled && (c.GetComponent<Rigidbody2D>() == null || c.GetComponent<Rigidbody2D>().simulated)).ToList();
            foreach (var body in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).Where(b => b.simulated).ToList())
            {
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                body.transform.position += (Vector3)body.velocity * Time.deltaTime;
                // A solid body rests on the solid colliders that have no body of their own.
                Collider2D own = body.GetComponent<Collider2D>();
                if (own == null || own.isTrigger)
                    continue;
                foreach (var floor in colliders.Where(c => c.GetComponent<Rigidbody2D>() == null && !c.isTrigger && own.Overlaps(c)))
                {
                    Vector3 p = body.transform.position;
                    p.y = floor.transform.position.y + (floor.size.y + own.size.y) / 2;
                    body.transform.position = p;
                    body.velocity.y = Math.Max(0, body.velocity.y);
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // A pair needs only one trigger here, while Unity also needs a Rigidbody2D on
                    // one of the two; nor is any OnTriggerExit2D sent when a pair separates,
                    // unlike Unity.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Runs(a) || !Runs(b) || !a.Overlaps(b))
                        continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Tell(a, b, message);
                    Tell(b, a, message);
                }
            }
            touching = now;
        }

        // Sends a trigger message to the running scripts of one collider's object while the other still runs.
        static void Tell(Collider2D to, Collider2D other, string message)
        {
            foreach (var s in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (Runs(s) && Runs(other))
                    Send(s, message, other);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is a fixed 0.02 s, where Unity's deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // max itself is never returned, while Unity's float Range can return max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0, 1);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 up { get { return new Vector3(0, 1); } }
        public static Vector3 zero { get { return new Vector3(0, 0); } }

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public override string ToString()
        {
            // Prints only x and y; Unity's Vector3 text also shows z.
            return FormattableString.Invariant($"({x:F2}, {y:F2})");
        }
    }

    public struct Quaternion
    {
        internal float angle;
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color magenta { get { return new Color(1, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            string[] names = { "black", "blue", "green", "", "red", "magenta", "", "white" };
            // The name comes from truncating r, g and b and reading them as bits, so (1, 0, 1)
            // gives index 5, magenta; Unity prints the four RGBA numbers instead.
            return names[(int)r * 4 + (int)g * 2 + (int)b];
        }
    }

    // Kept by key in a file, PlayerPrefs.txt in the working folder, read at first use and written by Save.
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        foreach (var line in File.ReadAllLines(path).Select(l => l.Split('\t')))
                            values[line[0]] = line[1] == "i" ? int.Parse(line[2]) : line[1] == "f" ? float.Parse(line[2], System.Globalization.CultureInfo.InvariantCulture) : line[2];
                    }
                }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void DeleteAll()
        {
            values = new Dictionary<string, object>();
        }

        public static void Save()
        {
            // Values reach the file only through Save; Unity also writes them when the application
            // quits.
            File.WriteAllLines(path, Values.Select(p => FormattableString.Invariant($"{p.Key}\t{(p.Value is int ? "i" : p.Value is float ? "f" : "s")}\t{p.Value}")));
        }
    }

    public static class Input
    {
        public static bool held;
        public static Vector3 mousePosition;

        public static bool GetMouseButton(int button)
        {
            // The button number is ignored, so one held flag stands for every button.
            return held;
        }
    }

    // Screen and world are one to one.
    public class Camera : Component
    {
        public static Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    // A device's effects print one line each.
    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("[vibrate]"); }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool simulated = true;
    }

    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y;
        }
    }

    // Keeps the bools set and the state played.
    public class Animator : Component
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Play(string stateName) { state = stateName; }
    }

    // Audio is silent.
    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public bool loop;

        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Component
    {
        public static float volume = 1;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Canvas : Component
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // The scene is rebuilt at the end of the frame from the builder the host gave Engine.Load.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            // The index is ignored: the scene is always rebuilt from the one builder, where Unity
            // loads the scene with that build index.
            Engine.reload = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}
