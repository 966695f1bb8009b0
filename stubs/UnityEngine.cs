// Stand-in for the Unity engine: a small scene, frame loop, input, camera ray and physics so the scripts can run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // ------------------------------------------------------------- HOST

    /// <summary>
    /// The host's side of the engine: the live scene, setting it going and running frames.
    /// </summary>
    public static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool playing;

        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Resources.prefabs.Clear();
            playing = false;
            Time.time = 0;
        }

        public static void Play()
        {
            playing = true;
            foreach (GameObject gameObject in objects.ToList())
            {
                gameObject.AwakeComponents();
            }
        }

        public static void Step()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (behaviour != null)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                coroutine.ResumeIfReady();
            }
            foreach (Object pending in pendingDestroy.ToList())
            {
                Object.DestroyImmediate(pending);
            }
            pendingDestroy.Clear();
            Input.keyDown = null;
            Input.mouseDown = false;
            Input.touches = new Touch[0];
        }

        private static List<MonoBehaviour> Behaviours()
        {
            // Only Awake, Start and Update are ever called here; OnEnable, OnDisable, OnDestroy,
            // LateUpdate and FixedUpdate, which Unity sends, never run.
            return Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();
        }

        internal static void Call(Component component, string method)
        {
            // A message method declared as IEnumerator makes CreateDelegate throw here, whereas
            // Unity runs it as a coroutine; a method with parameters is not found and is skipped.
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.CreateDelegate<Action>(component)();
        }
    }

    // ------------------------------------------------------------- OBJECTS

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T FindObjectOfType<T>()
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>()
        {
            return World.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        // Scenes are never unloaded here, so every object already stays.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static void Destroy(Object obj)
        {
            World.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            // Destroying a Transform is silently ignored here, whereas Unity refuses it with an
            // error.
            if (obj == null || obj is Transform)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (GameObject part in gameObject.Hierarchy().ToList())
                {
                    part.destroyed = true;
                    part.components.ForEach(c => c.destroyed = true);
                    World.objects.Remove(part);
                }
                gameObject.transform.SetParent(null);
                return;
            }
            obj.destroyed = true;
            ((Component)obj).gameObject.components.Remove((Component)obj);
        }

        /// <summary>
        /// The rotation argument is ignored here, unlike Unity, which applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, position);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, null);
        }

        // Copies the hierarchy with its components' serialized fields; references into the original
        // hierarchy are pointed at the copy.
        private static Object Clone(Object original, Transform parent, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            copy.transform.localPosition = position ?? source.transform.localPosition;
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (World.playing)
            {
                copy.AwakeComponents();
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, activeSelf = source.activeSelf };
            copy.transform.localPosition = source.transform.localPosition;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }

        // Copies the public and [SerializeField] fields that Unity serializes; runtime state stays as constructed.
        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    object value = field.GetValue(source);
                    if (IsSerialized(value))
                    {
                        field.SetValue(copy, CopyValue(value, map));
                    }
                }
            }
        }

        /// <summary>
        /// Unity skips public fields marked [NonSerialized] and copies nested [Serializable] class
        /// values; here the former are copied, and the latter, being neither lists nor Unity
        /// objects, keep the copy's constructed value.
        /// </summary>
        private static bool IsSerialized(object value)
        {
            return value == null || value is string || value is Object || value.GetType().IsValueType || value is IList;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is IList list)
            {
                IList copy = value is Array array
                    ? Array.CreateInstance(array.GetType().GetElementType(), array.Length)
                    : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                {
                    if (copy.IsFixedSize)
                    {
                        copy[i] = CopyValue(list[i], map);
                    }
                    else
                    {
                        copy.Add(CopyValue(list[i], map));
                    }
                }
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            World.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (World.playing)
            {
                AwakeComponents();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Before World.Play, Awake is held back until Play runs, whereas Unity calls it as
            // soon as an active object gets the component.
            var component = (T)Attach(new T());
            if (World.playing)
            {
                AwakeComponents();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));
        }

        internal void AwakeComponents()
        {
            foreach (Component component in Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList())
            {
                if (!component.awoken && component != null)
                {
                    component.awoken = true;
                    World.Call(component, "Awake");
                }
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // World position here only adds the parents' offsets, whereas Unity also applies their
            // rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = world;
        }

        public IEnumerator GetEnumerator()
        {
            // Loops over a copy of the child list, so reparenting children inside a foreach still
            // visits each one; Unity's enumerator walks the live list by index.
            return children.ToList().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            World.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            World.coroutines.Remove(routine);
        }
    }

    // ------------------------------------------------------------- COROUTINES

    public class Coroutine
    {
        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private float _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        internal void Step()
        {
            // Only WaitForSeconds and WaitUntil are understood here; any other yielded value,
            // including a nested IEnumerator or Coroutine, resumes on the next frame instead of
            // waiting for it as Unity does.
            if (!_routine.MoveNext())
            {
                World.coroutines.Remove(this);
            }
            else if (_routine.Current is WaitForSeconds wait)
            {
                _resumeAt = Time.time + wait.seconds;
            }
        }

        internal void ResumeIfReady()
        {
            // A coroutine stops here only when its owner is destroyed or StopCoroutine removes it;
            // Unity also stops an owner's coroutines when its GameObject is deactivated.
            if (_owner == null || !World.coroutines.Contains(this))
            {
                World.coroutines.Remove(this);
            }
            else if (_routine.Current is WaitUntil until ? until.predicate() : Time.time >= _resumeAt)
            {
                Step();
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    // ------------------------------------------------------------- MATH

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

        public static Vector3 zero => new Vector3(0, 0, 0);

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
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

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public record struct Color(float r, float g, float b, float a);

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        public static System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do
                {
                    point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (point.magnitude > 1);
                return point;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Each frame advances game time by exactly 0.02 s here, however long it takes in real
        /// time; Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // ------------------------------------------------------------- INPUT

    public enum KeyCode
    {
        S,
        Z,
        Space,
        Escape,
        Home,
        Menu
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static RuntimePlatform platform;
    }

    /// <summary>
    /// The host sets these for one frame; World.Step clears them.
    /// </summary>
    public static class Input
    {
        public static KeyCode? keyDown;
        public static bool mouseDown;
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;

        public static bool GetKeyDown(KeyCode key) => keyDown == key;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static Touch GetTouch(int index) => touches[index];
    }

    // ------------------------------------------------------------- CAMERA AND PHYSICS

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
    }

    /// <summary>
    /// Orthographic, looking along +z.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1280;
        public int pixelHeight = 720;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        private float unitsPerPixel => 2 * orthographicSize / pixelHeight;

        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            // Only an orthographic view along +z is modelled: with orthographicSize 15, a pixel is
            // 30/720 = 1/24 unit, so screen point (1120, 360) gives a ray from the camera's
            // position plus (20, 0, 0). Unity starts the ray on the near clip plane and honours
            // the camera's rotation.
            Vector3 offset = new Vector3(screenPoint.x - pixelWidth / 2f, screenPoint.y - pixelHeight / 2f, 0) * unitsPerPixel;
            return new Ray { origin = transform.position + offset, direction = new Vector3(0, 0, 1) };
        }

        public Vector3 WorldToScreenPoint(Vector3 worldPoint)
        {
            Vector3 offset = worldPoint - transform.position;
            return new Vector3(pixelWidth / 2f + offset.x / unitsPerPixel, pixelHeight / 2f + offset.y / unitsPerPixel, offset.z);
        }
    }

    /// <summary>
    /// A sphere of radius around its object.
    /// </summary>
    public class Collider : Component
    {
        /// <summary>
        /// Every collider here is a sphere of this radius around its object, whereas Unity's
        /// colliders take the shape of their type.
        /// </summary>
        public float radius = 1;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 toCenter = collider.transform.position - ray.origin;
                float along = Vector3.Dot(toCenter, ray.direction);
                float missSquared = Vector3.Dot(toCenter, toCenter) - along * along;
                float radiusSquared = collider.radius * collider.radius;
                float distance = along - MathF.Sqrt(Math.Max(0, radiusSquared - missSquared));
                if (missSquared <= radiusSquared && distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class LayerMask
    {
        public static readonly string[] layerNames = new string[32];

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// No physics runs here, so gravity and velocity never move the body.
        /// </summary>
        public bool useGravity = true;
    }

    public class MeshRenderer : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    }

    // ------------------------------------------------------------- RESOURCES AND PREFS

    public static class Resources
    {
        internal static readonly Dictionary<string, List<GameObject>> prefabs = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Makes the object a prefab under the path: it leaves the live scene.
        /// </summary>
        public static void Register(string path, GameObject prefab)
        {
            World.objects.RemoveAll(g => prefab.Hierarchy().Contains(g));
            if (!prefabs.ContainsKey(path))
            {
                prefabs[path] = new List<GameObject>();
            }
            prefabs[path].Add(prefab);
        }

        public static T[] LoadAll<T>(string path)
        {
            return prefabs.TryGetValue(path, out List<GameObject> found)
                ? found.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray()
                : new T[0];
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs persist in this text file in the working directory and are re-read on every call;
        /// Unity keeps them in platform storage.
        /// </summary>
        private const string FilePath = "PlayerPrefs.txt";

        public static int GetInt(string key, int defaultValue)
        {
            return Read().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            System.IO.File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        private static Dictionary<string, int> Read()
        {
            return System.IO.File.Exists(FilePath)
                ? System.IO.File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                : new Dictionary<string, int>();
        }
    }
}
