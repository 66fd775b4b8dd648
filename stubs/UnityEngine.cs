// Stand-in for the Unity engine (namespace UnityEngine), which can't run here. It is not Unity: it
// does the engine's work that the game's scripts rest on (the hierarchy, components and their
// Awake/Start/Update/OnDestroy, a frame loop, coroutines, Resources read from files, the mouse,
// 2D colliders), with only the members the scripts call. Player is the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Unity's order: z first, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);

        static Quaternion Axis(float degrees, float ax, float ay, float az)
        {
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        static byte Byte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // Unity destroys at the end of the frame; here it is at once, with OnDestroy on each
        // component of the whole hierarchy.
        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed here; passing a component or any other Object does
            // nothing, whereas Unity removes that component.
            if (obj is GameObject go && go) go.DestroyTree();
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform { gameObject = this };
            components.Add(t);
            Player.roots.Add(t);
        }

        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Only the flag changes here; Unity also calls OnDisable or OnEnable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // A UI graphic brings a RectTransform, which takes the Transform's place; Awake runs at once.
        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(RectTransform) || typeof(UI.Graphic).IsAssignableFrom(typeof(T)))
            {
                RectTransform rect = transform.ToRect();
                if (typeof(T) == typeof(RectTransform)) return rect as T;
            }
            T component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Player.behaviours.Add(behaviour);
                behaviour.Call("Awake");
            }
            return component;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 1);
                // Only a method with exactly one parameter is called, and when no component has
                // the method nothing happens; Unity also calls a method of that name that has no
                // parameters, and by default logs an error when nothing receives the message.
                method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component component in components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.Call("OnDestroy");
                    Player.behaviours.Remove(behaviour);
                }
                component.destroyed = true;
            }
            transform.Siblings.Remove(transform);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Self first, then depth first; components on inactive objects only when asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || gameObject.activeInHierarchy) transform.Collect(found, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get => parentT; set => SetParent(value); }
        internal List<Transform> Siblings => parentT is null ? Player.roots : parentT.children;
        internal Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set => localPosition = parentT is null ? value : Vector3.Divide(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // A transform can't become its own parent or its own child's child.
            for (Transform t = p; !(t is null); t = t.parentT)
                if (ReferenceEquals(t, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Siblings.Remove(this);
            parentT = p;
            Siblings.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            localScale = p is null ? scale : Vector3.Divide(scale, p.lossyScale);
        }

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            Siblings.Remove(this);
            Siblings.Insert(Math.Clamp(index, 0, Siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(Siblings.Count);

        internal void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(gameObject.components.OfType<T>());
            foreach (Transform child in children)
                if (includeInactive || child.gameObject.activeInHierarchy) child.Collect(found, includeInactive);
        }

        internal RectTransform ToRect()
        {
            if (this is RectTransform rect) return rect;
            rect = new RectTransform { gameObject = gameObject, parentT = parentT, localPosition = localPosition, localScale = localScale, localRotation = localRotation };
            rect.children.AddRange(children);
            foreach (Transform child in children) child.parentT = rect;
            Siblings[GetSiblingIndex()] = rect;
            gameObject.components[0] = rect;
            return rect;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// There are no anchors or pivot in this stub: rect is always sizeDelta centred on the
        /// object, which in Unity holds only for a centre pivot with anchors that meet.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        // The engine calls these by name, private or not.
        internal void Call(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
                messages[(GetType(), message)] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step()) Player.coroutines.Add(coroutine);
            return coroutine;
        }

        public static void print(object message) => Console.WriteLine(message);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        int frame;
        double resumeAt;

        internal bool Ready => Player.frameCount > frame && Player.time >= resumeAt;

        // Runs to the next yield; a WaitForSeconds holds it until that much time has passed,
        // anything else until the next frame.
        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            frame = Player.frameCount;
            // Yielding a Coroutine waits just one frame here, while Unity waits until that
            // coroutine has finished.
            resumeAt = Player.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }
    }

    /// <summary>
    /// The host's side: what the Unity player and the device do. Frame runs one frame, Mouse feeds
    /// the mouse between frames, Clear empties the scene.
    /// </summary>
    public static class Player
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> later = new List<Action>();
        internal static int frameCount;
        internal static double time;

        public static void Frame(float deltaTime = 1f / 60f)
        {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Action[] queued = later.ToArray();
            later.Clear();
            foreach (Action action in queued) action();

            MonoBehaviour[] running = behaviours.Where(b => b.gameObject.activeInHierarchy).ToArray();
            foreach (MonoBehaviour b in running)
                if (b && !b.started) { b.started = true; b.Call("Start"); }
            foreach (MonoBehaviour b in running)
                if (b) b.Call("Update");
            // Coroutines are dropped only when their owner is destroyed; Unity also stops them
            // when the owner's GameObject is deactivated.
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.owner) coroutines.Remove(c);
                else if (c.Ready && !c.Step()) coroutines.Remove(c);
            Input.wasHeld = Input.held;
        }

        public static void Mouse(bool held, Vector2 screenPosition)
        {
            Input.held = held;
            Input.mousePosition = new Vector3(screenPosition.x, screenPosition.y, 0f);
        }

        public static void Clear()
        {
            foreach (Transform root in roots.ToArray()) Object.Destroy(root.gameObject);
            coroutines.Clear();
            later.Clear();
            frameCount = 0;
            time = 0;
            Input.held = Input.wasHeld = false;
            Screen.SetResolution(640, 1136, false);
            AudioListener.pause = false;
        }

        // For outside code that answers in a later frame, as a device's callbacks do.
        internal static void Later(Action action) => later.Add(action);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 1136;

        /// <summary>
        /// The fullscreen argument is ignored; Unity switches the display mode with it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Input
    {
        internal static bool held, wasHeld;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 is ever reported; Unity also reads the right and middle buttons as 1 and
        /// 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
    }

    /// <summary>An orthographic camera at the origin: one world unit a screen pixel, the screen's centre at (0, 0).</summary>
    public class Camera
    {
        public static Camera main { get; } = new Camera();
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);
    }

    public abstract class Collider2D : Component
    {
        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal override bool Contains(Vector2 point)
        {
            // The transform's rotation plays no part and the box has no offset, so it is always
            // axis-aligned around the position; Unity's BoxCollider2D turns with the transform.
            Vector3 centre = transform.position, scale = transform.lossyScale;
            return Math.Abs(point.x - centre.x) <= size.x * Math.Abs(scale.x) / 2f && Math.Abs(point.y - centre.y) <= size.y * Math.Abs(scale.y) / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius;

        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            return Vector2.Distance(point, transform.position) <= radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }
    }

    public static class Physics2D
    {
        // The topmost collider: the last one in drawing order, depth first from the roots.
        public static Collider2D OverlapPoint(Vector2 point) =>
            Player.roots.SelectMany(root => root.GetComponentsInChildren<Collider2D>()).LastOrDefault(c => c.Contains(point));
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
    }

    public class Font : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Resources/<path>.png (a Sprite, its size read from the file) or .ttf (a Font) beside the
        // running assembly; null when there is none, as in Unity.
        public static T Load<T>(string path) where T : Object
        {
            // Only a .png file gives a Sprite, and every other type is looked for as a .ttf Font;
            // Unity finds an asset under Resources whatever the format of its source file.
            bool isSprite = typeof(T) == typeof(Sprite);
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + (isSprite ? ".png" : ".ttf"));
            if (!loaded.TryGetValue(file, out Object asset) && File.Exists(file))
            {
                asset = isSprite ? new Sprite { rect = PngRect(file) } : new Font();
                asset.name = Path.GetFileName(path);
                loaded[file] = asset;
            }
            return asset as T;
        }

        static Rect PngRect(string file)
        {
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file)) stream.ReadExactly(header);
            int BigEndian(int at) => header[at] << 24 | header[at + 1] << 16 | header[at + 2] << 8 | header[at + 3];
            return new Rect(0f, 0f, BigEndian(16), BigEndian(20));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class AudioListener
    {
        public static bool pause;
    }
}
