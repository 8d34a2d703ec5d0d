// The host's part of the Unity engine stand-in (not Unity API): the player loop that starts and
// updates the scene's scripts frame by frame, and a plain text renderer of what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        // Raised once a frame after the coroutines: tweens and frame delays run on it.
        public static event Action Frame;

        // Calls every static method marked to run before the scene loads.
        public static void Initialize()
        {
            foreach (var method in typeof(PlayerLoop).Assembly.GetTypes().SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)))
            {
                if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) method.Invoke(null, null);
            }
        }

        public static void Run(float seconds)
        {
            for (float time = 0; time < seconds; time += Time.deltaTime) Step();
        }

        // One frame: Start once before the first update, then FixedUpdate, Update and the coroutines,
        // for objects active in the hierarchy only.
        public static void Step()
        {
            foreach (var behaviour in Behaviours())
            {
                if (behaviour.gameObject.activeInHierarchy && started.Add(behaviour)) Call(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours()) Call(behaviour, "FixedUpdate");
            foreach (var behaviour in Behaviours()) Call(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
            {
                // Deactivating an object stops its coroutines, as in Unity.
                if (!coroutine.owner.gameObject.activeInHierarchy || coroutines.Contains(coroutine) && !coroutine.MoveNext(Time.deltaTime)) coroutines.Remove(coroutine);
            }
            Frame?.Invoke();
        }

        private static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        private static void Call(MonoBehaviour behaviour, string message)
        {
            if (!behaviour.gameObject.activeInHierarchy || !started.Contains(behaviour)) return;
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, Type.EmptyTypes)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // The text renderer: a line for each active object that shows text or a sprite, indented by depth.
        public static IEnumerable<string> Screen() => objects.Where(o => o.transform.parent == null).ToList().SelectMany(root => Lines(root, 0));

        private static IEnumerable<string> Lines(GameObject gameObject, int depth)
        {
            if (!gameObject.activeSelf) return Enumerable.Empty<string>();
            var shown = string.Join(" ", gameObject.components.OfType<Text>().Select(text => text.text)
                .Concat(gameObject.components.OfType<Image>().Where(image => image.sprite != null).Select(image => $"[{image.sprite.name}]"))
                .Where(item => item != string.Empty));
            return gameObject.transform.children.ToList().SelectMany(child => Lines(child.gameObject, depth + 1))
                .Prepend(new string(' ', depth * 2) + shown).Where(line => line.Trim() != string.Empty);
        }
    }
}
