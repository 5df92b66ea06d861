// Stands in for the Unity engine: its scene of objects and components, and the messages it sends them.
// No editor and no renderer: the host (example/ or a test) fills Scenes, hands the microphone its
// samples, reports key presses and calls Frame once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661 // == compares liveness, as Unity's does; Equals stays by reference

namespace UnityEngine
{
    /// <summary>The host's side of the stand-in engine.</summary>
    public static class Engine
    {
        /// <summary>The build list: one method per scene that creates its objects, as its scene file would.</summary>
        public static Action[] Scenes;

        /// <summary>What the microphone hears from the moment it is started: mono samples at its frequency.</summary>
        public static float[] MicrophoneSamples;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static int? sceneToLoad;

        /// <summary>Creates an asset to instantiate from: it is never awoken, updated or found.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            objects.Remove(prefab);
            return prefab;
        }

        /// <summary>Input.anyKey is true for the next frame.</summary>
        public static void PressKey() => Input.anyKey = true;

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var behaviour in Live().Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Live().Where(b => b.started).ToList())
                Send(behaviour, "Update");

            Input.anyKey = false;
            var dying = objects.Where(Doomed).ToList();
            doomed.Clear();
            dying.ForEach(Kill);
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                objects.ToList().ForEach(Kill);
                Scenes[index]();
                objects.ToList().ForEach(Enter);
            }
        }

        static IEnumerable<MonoBehaviour> Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.awoken);

        static bool Doomed(GameObject gameObject)
        {
            for (Transform t = gameObject.transform; !(t is null); t = t.parent)
                if (doomed.Contains(t.gameObject))
                    return true;
            return false;
        }

        internal static void Enter(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
                return;
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Disable(GameObject gameObject)
        {
            if (gameObject.activeInHierarchy)
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                    Send(behaviour, "OnDisable");
        }

        static void Kill(GameObject gameObject)
        {
            Disable(gameObject);
            gameObject.destroyed = gameObject.transform.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            objects.Remove(gameObject);
        }

        // Messages are called by name, private ones too, as Unity does.
        static void Send(MonoBehaviour behaviour, string message) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => o is null || o.destroyed;

        // A destroyed object equals null and is false, as in Unity.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, Quaternion.identity, null);

        /// <summary>Copies the object with its components and their public field values, then awakes the copy.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.parent = parent;
            foreach (var component in original.components)
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(clone, field.GetValue(component));
                copy.Attach(clone);
            }
            Engine.Enter(copy);
            return copy;
        }

        /// <summary>Destroys the object, with its children, at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            if (!value)
                Engine.Disable(this);
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Transform parent;
        public Vector3 up = Vector3.up;
        internal Vector3 forward = new Vector3(0, 0, 1);

        /// <summary>Turns the forward axis to the target, keeping up as near worldUp as it allows.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            float distance = Vector3.Distance(worldPosition, position);
            if (distance == 0)
                return;
            forward = (worldPosition - position) * (1 / distance);
            Vector3 side = worldUp - forward * Vector3.Dot(worldUp, forward);
            up = side * (1 / Vector3.Distance(side, new Vector3()));
        }
    }
}
