// A plain stand-in for the Unity engine: its objects, components and the frame loop that runs
// them, with only the members that the game's scripts and its start call.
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

        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.scene.Cast<Object>().Concat(Engine.scene.SelectMany(o => o.components)).OfType<T>().ToArray();

        /// <summary>
        /// Copies the object with its components' field values into the scene, under parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.components.AddRange(original.components.Select(c => c.CopyTo(copy)));
            foreach (var component in copy.components.ToList())
                Engine.Call(component, "Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.scene.Add(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        /// <summary>
        /// Calls the named method on every component that has one.
        /// </summary>
        public void SendMessage(string methodName, params object[] args)
        {
            foreach (var component in components.ToList())
                Engine.Call(component, methodName, args);
        }

        /// <summary>
        /// A missing receiver is never an error here.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.After(this, time, () => Engine.Call(this, methodName));

        /// <summary>
        /// Runs the routine to its next yield; a WaitForSeconds resumes it after that time, any
        /// other value on the next frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Engine.After(this, (routine.Current as WaitForSeconds)?.seconds ?? 0, () => StartCoroutine(routine));
        }

        public static void print(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Position is the parent's position plus localPosition; setting parent keeps the position.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        private Transform parentTransform;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 kept = position;
                parentTransform = value;
                position = kept;
            }
        }
    }

    /// <summary>
    /// The host's side: the scene's objects and the frame loop, at a fixed 60 frames a second.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new();
        internal static readonly List<GameObject> doomed = new();
        static readonly List<(Component owner, float due, Action action)> timers = new();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new();
        internal static int frame;

        public static IReadOnlyList<GameObject> Objects => scene;

        /// <summary>
        /// An object that is not in the scene itself; only its copies run.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            scene.Remove(prefab);
            return prefab;
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>
        /// One frame: Start where due, Update, due Invokes and coroutines, trigger contacts, then
        /// the destroyed objects are taken out.
        /// </summary>
        public static void Step()
        {
            var behaviours = scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && Alive(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.enabled && Alive(b)))
                Call(behaviour, "Update");
            foreach (var timer in timers.Where(t => t.due <= Time.time).ToList())
            {
                timers.Remove(timer);
                if (Alive(timer.owner))
                    timer.action();
            }
            Touch();
            scene.RemoveAll(doomed.Contains);
            doomed.Clear();
            Input.axes.Clear();
            frame++;
        }

        /// <summary>
        /// Calls OnTriggerEnter2D on both objects when two colliders start to overlap in x and y.
        /// </summary>
        static void Touch()
        {
            var colliders = scene.Except(doomed).SelectMany(o => o.components).OfType<Collider2D>().ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Vector3 apart = a.transform.position - b.transform.position;
                    float reach = a.radius + b.radius;
                    if (Mathf.Abs(apart.x) >= reach || Mathf.Abs(apart.y) >= reach)
                        touching.Remove((a, b));
                    else if (touching.Add((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                }
        }

        internal static bool Alive(Component component) => scene.Contains(component.gameObject);

        internal static void After(Component owner, float delay, Action action) => timers.Add((owner, Time.time + delay, action));

        /// <summary>
        /// Calls the named method, public or private, if the component has one.
        /// </summary>
        internal static void Call(Component component, string methodName, params object[] args)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// Takes every object of the scene out, with its pending Invokes and coroutines.
        /// </summary>
        internal static void Clear()
        {
            scene.Clear();
            doomed.Clear();
            timers.Clear();
            touching.Clear();
        }
    }
}
