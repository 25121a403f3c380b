// A plain stand-in for the Unity engine's API: 2D physics with axis-aligned boxes, bodies, triggers and clicks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>An axis-aligned box of the given size centred on its transform.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Contains(Vector2 point) =>
            MathF.Abs(point.x - transform.position.x) <= size.x / 2 && MathF.Abs(point.y - transform.position.y) <= size.y / 2;

        internal bool Overlaps(BoxCollider2D other) =>
            MathF.Abs(transform.position.x - other.transform.position.x) < (size.x + other.size.x) / 2 &&
            MathF.Abs(transform.position.y - other.transform.position.y) < (size.y + other.size.y) / 2;

        /// <summary>Distance along the unit direction to where the ray enters the box; 0 from inside.</summary>
        internal float? Cast(Vector2 origin, Vector2 direction)
        {
            float near = 0f, far = float.MaxValue;
            float[] start = { origin.x, origin.y }, step = { direction.x, direction.y };
            float[] centre = { transform.position.x, transform.position.y }, half = { size.x / 2, size.y / 2 };
            for (int i = 0; i < 2; i++)
            {
                float low = centre[i] - half[i], high = centre[i] + half[i];
                if (MathF.Abs(step[i]) < 1e-9f)
                {
                    if (start[i] < low || start[i] > high) return null;
                    continue;
                }
                float t1 = (low - start[i]) / step[i], t2 = (high - start[i]) / step[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
                if (near > far) return null;
            }
            return near;
        }
    }

    /// <summary>
    /// Bodies feel no gravity and pass through solid boxes, moving only by velocity, unlike Unity,
    /// where the default gravity scale of 1 pulls them down and non-trigger colliders stop them.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>The nearest box along the ray within distance whose layer is in the mask.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var hit = new RaycastHit2D();
            float nearest = distance;
            foreach (var box in Engine.All<BoxCollider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                if (box.Cast(origin, direction) is float t && t <= nearest)
                {
                    nearest = t;
                    hit = new RaycastHit2D { collider = box, point = origin + direction * t };
                }
            }
            return hit;
        }

        /// <summary>Moves the bodies, sends trigger enter and exit messages, then the mouse-down message.</summary>
        internal static void Step()
        {
            foreach (var body in Engine.All<Rigidbody2D>())
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }

            var colliders = Engine.All<BoxCollider2D>();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Trigger messages need no Rigidbody2D on either side here, unlike Unity,
                    // which sends them only when at least one of the pair has one.
                    if ((a.isTrigger || b.isTrigger) && a.Overlaps(b)) now.Add((a, b));
                }
            }
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p))) Touch(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToArray()) Touch(a, b, "OnTriggerExit2D");
            contacts.Clear();
            contacts.UnionWith(now);

            if (Input.GetMouseButtonDown(0) && Camera.main != null)
            {
                var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                var clicked = colliders.FirstOrDefault(c => c.Contains(point));
                if (clicked != null) SendTo(clicked.gameObject, "OnMouseDown");
            }
        }

        static void Touch(BoxCollider2D a, BoxCollider2D b, string message)
        {
            SendTo(a.gameObject, message, b);
            SendTo(b.gameObject, message, a);
        }

        static void SendTo(GameObject target, string message, params object[] args)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(behaviour, message, args);
        }
    }
}
