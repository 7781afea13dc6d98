// Stand-in of the host: a plain replacement for the parts of the Unity engine that the plug-in
// calls, with a frame loop (Engine.Frame) that calls Update and OnGUI by name, as the engine does.
// It is not Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object : Il2CppSystem.Object
    {
        private static int s_lastInstanceID;
        private readonly int m_instanceID = ++s_lastInstanceID;

        public Object() { }
        public Object(IntPtr pointer) : base(pointer) { }

        public int GetInstanceID() => m_instanceID;

        /// <summary>
        /// Does nothing here, whereas Unity keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject()
        {
            transform = new Transform(this);
        }

        public Transform transform { get; }

        /// <summary>
        /// Makes T through its IntPtr constructor where it has one, then calls its Awake.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            ConstructorInfo pointerConstructor = typeof(T).GetConstructor(new[] { typeof(IntPtr) });
            T component = pointerConstructor != null ? (T)pointerConstructor.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance<T>();
            component.AttachTo(this);
            typeof(T).GetMethod("Awake", Engine.Flags, null, Type.EmptyTypes, null)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                    return found;
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        /// <summary>
        /// A component made with new gets a GameObject of its own, as every component has one.
        /// </summary>
        public Component()
        {
            AttachTo(new GameObject());
        }

        public Component(IntPtr pointer) : base(pointer) { }

        public GameObject gameObject { get; private set; }

        public Transform transform => gameObject.transform;

        internal void AttachTo(GameObject owner)
        {
            gameObject?.m_components.Remove(this);
            gameObject = owner;
            owner.m_components.Add(this);
            Engine.Track(this);
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> m_children = new List<Transform>();

        internal Transform(GameObject owner) : base(IntPtr.Zero)
        {
            AttachTo(owner);
        }

        public Vector3 position { get; set; }
        public Transform parent { get; private set; }
        /// <summary>
        /// Nothing in this stub adds a child or sets parent, so childCount stays 0 and
        /// GetComponentInChildren and GetComponentInParent look only at the object itself, whereas
        /// Unity builds the hierarchy with SetParent.
        /// </summary>
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
    }

    public class MonoBehaviour : Component
    {
        public MonoBehaviour() { }
        public MonoBehaviour(IntPtr pointer) : base(pointer) { }
    }

    /// <summary>
    /// The engine's frame loop: each live component with an Update or OnGUI gets them called by
    /// name every frame.
    /// </summary>
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly List<(Component component, MethodInfo update, MethodInfo onGUI)> s_live = new List<(Component, MethodInfo, MethodInfo)>();

        internal static void Track(Component component)
        {
            Type type = component.GetType();
            MethodInfo update = type.GetMethod("Update", Flags, null, Type.EmptyTypes, null);
            MethodInfo onGUI = type.GetMethod("OnGUI", Flags, null, Type.EmptyTypes, null);
            if (update != null || onGUI != null)
                s_live.Add((component, update, onGUI));
        }

        /// <summary>
        /// Advances Clock by delta, then calls every Update and every OnGUI.
        /// </summary>
        public static void Frame(float delta = 1f / 30f)
        {
            global::Clock.Delta = delta;
            global::Clock.Time += delta;
            var live = s_live.ToArray();
            // Unity also calls Start once before a component's first Update, and LateUpdate after
            // Update, but this loop calls neither; it also never stops calling a tracked
            // component, having no enabled flag or Destroy.
            foreach (var entry in live)
                entry.update?.Invoke(entry.component, null);
            GUI.Labels.Clear();
            // OnGUI runs once a frame here, whereas Unity may call it several times a frame, once
            // for each GUI event such as layout and repaint.
            foreach (var entry in live)
                entry.onGUI?.Invoke(entry.component, null);
            Input.EndFrame();
        }
    }

    public enum KeyCode
    {
        LeftArrow,
        RightArrow,
        Keypad4,
        Keypad5,
        Keypad6,
        Keypad7,
        Keypad8
    }

    /// <summary>
    /// A key pressed with Press is down for the next frame and held until Release.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();

        public static void Press(KeyCode key)
        {
            s_down.Add(key);
            s_held.Add(key);
        }

        public static void Release(KeyCode key) => s_held.Remove(key);

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static bool GetKey(KeyCode key) => s_held.Contains(key);

        internal static void EndFrame() => s_down.Clear();
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// Keeps the text of each label drawn in the last OnGUI pass.
    /// </summary>
    public static class GUI
    {
        public static readonly List<string> Labels = new List<string>();

        public static void Label(Rect position, string text) => Labels.Add(text);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        /// <summary>
        /// Any index other than 0 or 1 gives z here, whereas Unity throws for an index outside 0 to
        /// 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1e-5f ? this * (1f / length) : zero;
            }
        }

        public void Normalize() => this = normalized;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        /// <summary>
        /// The maximum is excluded, as in Unity's int Range.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => s_random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    /// <summary>
    /// Raycasts hit the axis-aligned boxes that the caller places with AddBox on a layer mask.
    /// </summary>
    public static class Physics
    {
        private static readonly List<(Vector3 min, Vector3 max, int layerMask)> s_boxes = new List<(Vector3, Vector3, int)>();

        public static void AddBox(Vector3 min, Vector3 max, int layerMask) => s_boxes.Add((min, max, layerMask));

        public static void ClearBoxes() => s_boxes.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (var box in s_boxes)
            {
                if ((box.layerMask & layerMask) == 0)
                    continue;

                // Slab test: the ray's entry and exit distances on each axis must overlap.
                float enter = 0f, exit = maxDistance;
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    float origin = ray.origin[axis], direction = ray.direction[axis];
                    if (MathF.Abs(direction) < 1e-7f)
                    {
                        if (origin < box.min[axis] || origin > box.max[axis])
                            exit = -1f;
                        continue;
                    }
                    // Unity's Ray normalizes its direction, but this Ray is a plain struct, so
                    // these distances are in multiples of the direction's length.
                    float t1 = (box.min[axis] - origin) / direction, t2 = (box.max[axis] - origin) / direction;
                    enter = MathF.Max(enter, MathF.Min(t1, t2));
                    exit = MathF.Min(exit, MathF.Max(t1, t2));
                }
                // An origin inside a box leaves enter at 0 and counts as a hit at distance 0,
                // whereas Unity's Raycast does not report colliders that the ray starts inside.
                if (enter <= exit && enter < nearest)
                    nearest = enter;
            }

            if (nearest == float.MaxValue)
                return false;
            hitInfo.distance = nearest;
            hitInfo.point = ray.origin + ray.direction * nearest;
            return true;
        }
    }
}
