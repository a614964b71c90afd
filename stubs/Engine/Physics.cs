// Plain stand-in for the engine's 2D physics: boxes, bodies moved by velocity, contact messages and
// raycasts. No collision response: nothing is pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezeRotation = 4, FreezeAll = 7 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>The body on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        internal virtual (Vector2 min, Vector2 max) Bounds => (transform.position, transform.position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override (Vector2 min, Vector2 max) Bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // Ignores rotation in this stub, so a turned box keeps an axis-aligned extent,
                // unlike Unity, where the box turns with its transform.
                var half = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) / 2;
                Vector2 center = transform.position;
                return (center - half, center + half);
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// Moves at once in this stub, unlike Unity, which applies MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 target) => position = target;

        public void AddForce(Vector2 force)
        {
            if (!isKinematic)
                velocity += force / mass * EngineHost.FrameTime;
        }

        public int GetAttachedColliders(List<Collider2D> results)
        {
            results.Clear();
            results.AddRange(Object.FindObjectsOfType<Collider2D>(true).Where(c => c.attachedRigidbody == this));
            return results.Count;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesStartInColliders = true;
        private static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            queriesStartInColliders = true;
            s_contacts.Clear();
        }

        internal static List<Collider2D> ActiveColliders() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        internal static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        /// <summary>
        /// Moves the bodies, then sends contact messages for boxes that began or stopped overlapping.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.constraints != RigidbodyConstraints2D.FreezeAll)
                    body.position += body.velocity * deltaTime;
            }
            List<Collider2D> colliders = ActiveColliders();
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var bounds = colliders.ToDictionary(c => c, c => c.Bounds);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((bodies[a] == null && bodies[b] == null) || bodies[a] == bodies[b] || !Overlap(bounds[a], bounds[b]))
                        continue;
                    var pair = a.id < b.id ? (a, b) : (b, a);
                    now.Add(pair);
                    if (s_contacts.Contains(pair))
                        continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        EngineHost.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                        EngineHost.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        EngineHost.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                        EngineHost.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }
            foreach (var (a, b) in s_contacts.Where(p => !now.Contains(p)))
            {
                // Only trigger pairs get an exit message in this stub, unlike Unity, which also
                // sends OnCollisionExit2D when solid colliders part.
                if (a && b && (a.isTrigger || b.isTrigger))
                {
                    EngineHost.SendToObject(a.gameObject, "OnTriggerExit2D", b);
                    EngineHost.SendToObject(b.gameObject, "OnTriggerExit2D", a);
                }
            }
            s_contacts = now;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            direction.Normalize();
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (Collider2D collider in ActiveColliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;
                var (min, max) = collider.Bounds;
                bool inside = origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y;
                if (inside && !queriesStartInColliders)
                    continue;
                float enter = inside ? 0 : Entry(origin, direction, min, max);
                if (enter <= distance && enter < best.distance)
                    best = new RaycastHit2D { distance = enter, point = origin + direction * enter, collider = collider };
            }
            return best.collider != null ? best : default;
        }

        /// <summary>Where a ray enters a box (slab test); infinity when it misses.</summary>
        private static float Entry(Vector2 origin, Vector2 direction, Vector2 min, Vector2 max)
        {
            float near = 0, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y }, d = { direction.x, direction.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                        return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }
}
