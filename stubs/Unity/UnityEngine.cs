// Stand-in for the Unity engine (UnityEngine): only the members that src/ calls, and the host's part,
// SceneRunner.Start, that starts a scene built in code as Unity starts a loaded one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Copies the object with its children and components (field values copied) under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = original.CopyUnder(parent);
            if (parent.gameObject.started && copy.activeInHierarchy) SceneRunner.Start(copy);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.transform.SetParent(null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool started;
        private bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>An object that becomes active in a started scene runs its components' OnEnable.</summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (started && !wasActive && activeInHierarchy) SceneRunner.Start(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal GameObject CopyUnder(Transform parent)
        {
            GameObject copy = new GameObject(name) { active = active };
            copy.transform.SetParent(parent);
            foreach (Component component in components) copy.components.Add(component.CopyFor(copy));
            foreach (Transform child in transform.children) child.gameObject.CopyUnder(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, startCalled;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.awoken = copy.startCalled = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the coroutine to its end before returning, nested coroutines included.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator nested) StartCoroutine(nested);
            }
            return new Coroutine();
        }
    }

    /// <summary>The host's part: starts a scene built in code as Unity starts a loaded one.</summary>
    public static class SceneRunner
    {
        /// <summary>Runs Awake and OnEnable of each component of the active objects, then their Start.</summary>
        public static void Start(params GameObject[] roots)
        {
            List<GameObject> all = roots.SelectMany(Tree).ToList();
            all.ForEach(go => go.started = true);
            List<Component> live = all.Where(go => go.activeInHierarchy).SelectMany(go => go.components).ToList();
            foreach (Component component in live)
            {
                if (!component.awoken) Call(component, "Awake");
                component.awoken = true;
                Call(component, "OnEnable");
            }
            foreach (Component component in live.Where(c => !c.startCalled))
            {
                component.startCalled = true;
                Call(component, "Start");
            }
        }

        private static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(child => Tree(child.gameObject)));

        private static void Call(Component component, string method)
        {
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            info?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Coroutine { }

    /// <summary>A wait that is not slept through: coroutines here run to their end at once.</summary>
    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Mathf
    {
        public static float Ceil(float f) => (float)Math.Ceiling(f);
    }

    public static class Application
    {
        /// <summary>Read-only as in Unity; the folder is given by UNITY_PERSISTENT_DATA_PATH.</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Profiler");
    }
}
