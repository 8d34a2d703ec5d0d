// Stand-in for the Unity engine (UnityEngine): the members the game calls, on plain objects in memory.
// Nothing is drawn; PlayerLoop.cs plays the host's part and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Serialization { }

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }

    public enum RuntimeInitializeLoadType { BeforeSceneLoad }

    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public class Object
    {
        public string name { get; set; }

        // Copies the original's object tree with its components; the copies' references to objects
        // inside that tree point at their copies.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            foreach (var source in root.Tree().ToList())
            {
                var copy = new GameObject(source.name);
                copy.SetActive(source.activeSelf);
                copy.components.Clear();
                map[source] = copy;
                // Unlike Unity, which copies only serialized fields into new arrays and adds a
                // (Clone) suffix to the root copy's name, this stub clones every field shallowly,
                // events and non-serialized state included. It shares arrays and lists with the
                // original and keeps the root's name.
                foreach (var component in source.components) map[component] = copy.Add((Component)component.MemberwiseClone());
            }
            foreach (var component in map.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var copy)) field.SetValue(component, copy);
                    }
                }
            }
            ((GameObject)map[root]).transform.SetParent(parent);
            return (T)map[original];
        }

        /// <summary>
        /// Unlike Unity, which destroys at the end of the frame and also accepts a component, this
        /// stub removes the object and its children from the loop at once, and a component argument
        /// throws on the cast.
        /// </summary>
        public static void Destroy(Object obj) => PlayerLoop.objects.RemoveAll(((GameObject)obj).Tree().ToList().Contains);

        public static T FindObjectOfType<T>() where T : Object =>
            PlayerLoop.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, where Unity gives a plain GameObject
            // a Transform.
            Add(new RectTransform());
            PlayerLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => active = value;

        // Active objects only, as in Unity.
        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }
        /// <summary>
        /// Keeps the local position, unlike Unity's SetParent, which by default keeps the world
        /// position and changes the local one.
        /// </summary>
        public void SetParent(Transform parent) => this.parent = parent;

        internal IEnumerable<Transform> children => PlayerLoop.objects.Select(o => o.transform).Where(t => t.parent == this);
        public int childCount => children.Count();
        public Transform GetChild(int index) => children.ElementAt(index);
        public Transform Find(string name) => children.FirstOrDefault(t => t.gameObject.name == name);

        public void Rotate(float x, float y, float z)
        {
            var angles = localRotation.eulerAngles;
            localRotation = Quaternion.Euler(angles.x + x, angles.y + y, angles.z + z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine to its first yield at once; the player loop goes on with it each frame.
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.MoveNext(0)) PlayerLoop.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => PlayerLoop.coroutines.Remove(routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        private float wait;

        internal bool MoveNext(float deltaTime)
        {
            if ((wait -= deltaTime) > 0) return true;
            if (!routine.MoveNext()) return false;
            wait = (routine.Current as WaitForSeconds)?.seconds ?? 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Sprite : Object
    {
        public Vector2 size;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static readonly Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1), up = new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    // Kept as Euler angles in [0, 360): the game turns about one axis at a time.
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };
        private static float Wrap(float angle) => (angle % 360 + 360) % 360;
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static float value => (float)random.NextDouble();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s in this stub, where Unity's value varies from frame to frame.
        /// </summary>
        public static float deltaTime { get; } = 1f / 60;
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key) => values.TryGetValue(key, out var value) ? (int)value : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out var value) ? (string)value : string.Empty;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // The platform's sign-in is not rebuilt: the local user is authenticated at once.
    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
    }

    public class LocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}
