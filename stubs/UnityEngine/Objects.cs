// A plain stand-in for the Unity engine's API: objects, components, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>A new object named like the original plus "(Clone)", with a copy of each component.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (var component in original.components)
            {
                clone.components.Add(component.CopyTo(clone));
            }
            foreach (var component in clone.components.ToArray())
            {
                Engine.Send(component, "Awake");
            }
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Component =>
            Engine.objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        /// <summary>Each null UnityEvent field gets a new UnityEvent, as the editor's serializer gives one.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(UnityEvent) && field.GetValue(component) == null)
                {
                    field.SetValue(component, new UnityEvent());
                }
            }
            components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is Behaviour behaviour) behaviour.started = false;
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        /// <summary>
        /// There is no scale, so positions ignore any parent scaling, unlike Unity's Transform.
        /// </summary>
        public Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : parent.rotation.inverse * value;
        }

        /// <summary>Setting it turns the object about z so that its up points along the value.</summary>
        public Vector3 up
        {
            get => rotation * Vector3.up;
            // Only the value's x and y count, and the object turns about z alone, unlike Unity,
            // which turns up onto any 3D direction.
            set => rotation = Quaternion.AngleAxis(Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg, Vector3.forward);
        }

        public Vector3 right => rotation * Vector3.right;

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var (worldPosition, worldRotation) = (position, rotation);
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                (position, rotation) = (worldPosition, worldRotation);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine) { owner = this };
            Engine.routines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (var routine in Engine.routines.Where(r => r.owner == this)) routine.Stop();
        }
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly int frame = Engine.frame;
        internal float resumeTime;
        internal bool done;
        internal MonoBehaviour owner;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        /// <summary>Runs to the next yield; a yielded IEnumerator runs nested, its parent going on when it ends.</summary>
        internal void Advance()
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                var more = top.MoveNext();
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeTime = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>The engine's part: plays frames over the scene's objects. Not part of Unity's API.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static int frame;

        /// <summary>One frame: Start, physics, Update, coroutines, LateUpdate, gizmos, then a scene load asked for.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = All<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // Physics runs once per frame with that frame's deltaTime, and FixedUpdate is never
            // sent, unlike Unity's fixed-timestep physics.
            Physics2D.Step();
            SendAll(behaviours, "Update");
            foreach (var routine in routines.ToArray())
            {
                if (!routine.done && routine.frame < frame && Time.time >= routine.resumeTime) routine.Advance();
            }
            routines.RemoveAll(r => r.done);
            SendAll(behaviours, "LateUpdate");
            if (Application.isEditor) SendAll(behaviours, "OnDrawGizmos");
            SceneManagement.SceneManager.LoadPending();
            Input.EndFrame();
        }

        /// <summary>Ends every object and restores the statics.</summary>
        public static void Reset()
        {
            Clear();
            frame = 0;
            Time.time = Time.deltaTime = 0f;
            Input.Reset();
            Application.Reset();
            SceneManagement.SceneManager.Reset();
        }

        internal static void Clear()
        {
            // Objects are dropped without OnDisable or OnDestroy, which Unity sends when a scene
            // unloads.
            objects.Clear();
            routines.Clear();
            Physics2D.contacts.Clear();
        }

        /// <summary>Every component of that type on the scene's objects, in order.</summary>
        internal static T[] All<T>() => objects.SelectMany(o => o.components).OfType<T>().ToArray();

        static void SendAll(IEnumerable<MonoBehaviour> behaviours, string message)
        {
            foreach (var b in behaviours.Where(b => b.enabled && b.started)) Send(b, message);
        }

        /// <summary>Calls the script's own method of that name, private ones too.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            var method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>Fed by the start: axes and the mouse; a button press counts for one frame.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// An axis never set reads 0 here, unlike Unity, which throws for an axis missing from the
        /// input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
        public static void SetAxisRaw(string axisName, float value) => axes[axisName] = value;
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static void SetMouseButtonDown(int button) => buttonsDown.Add(button);

        internal static void EndFrame() => buttonsDown.Clear();

        internal static void Reset()
        {
            axes.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, WebGLPlayer }

    public static class Application
    {
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = ThisMachine;
        public static event Action quitting;

        static RuntimePlatform ThisMachine => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only raises quitting, and the process keeps running, unlike a Unity player, which shuts
        /// down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void Reset()
        {
            isEditor = false;
            platform = ThisMachine;
            quitting = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
