// A plain stand-in for the Unity engine's API: camera, rendering, UI, audio, gizmos, events and scenes.
// Nothing is drawn or heard; each part keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera on a 1920×1080 screen, pixel (0,0) at the bottom left.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Returns the first Camera of any tag, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unitsPerPixel = 2f * orthographicSize / 1080f;
            var centre = transform.position;
            return new Vector3(centre.x + (position.x - 960f) * unitsPerPixel, centre.y + (position.y - 540f) * unitsPerPixel, centre.z + position.z);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            bounds.min = new Vector3(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z));
            bounds.max = new Vector3(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z));
        }
    }

    public struct Bounds
    {
        public Vector3 min, max;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying is never cleared and no clip is needed, unlike Unity, where it turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    /// <summary>A renderer is not rebuilt: each draw is printed as one line.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) => Debug.Log($"Gizmos.DrawLine {from} {to}");
        public static void DrawSphere(Vector3 center, float radius) => Debug.Log($"Gizmos.DrawSphere {center} {radius}");
        public static void DrawWireSphere(Vector3 center, float radius) => Debug.Log($"Gizmos.DrawWireSphere {center} {radius}");
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float pointLightInnerRadius;
        public float pointLightOuterRadius = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        float current;
        public float minValue;
        public float maxValue = 1f;

        public float value
        {
            get => current;
            set => current = Math.Clamp(value, minValue, maxValue);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are not written here: the start registers a builder under each scene's name.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;
        static Scene active;

        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>Goes through at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        public static Scene GetActiveScene() => active;

        internal static void LoadPending()
        {
            var sceneName = pending;
            pending = null;
            if (sceneName == null) return;
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Console.Error.WriteLine($"Scene '{sceneName}' couldn't be loaded: no scene was registered under that name.");
                return;
            }
            Engine.Clear();
            active.name = sceneName;
            build();
        }

        internal static void Reset()
        {
            builders.Clear();
            pending = null;
            active = default;
        }
    }
}
