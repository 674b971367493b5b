// Stand-in for UnityEngine's 2D physics: the level is the arena Camera.main shows, whose floor and two walls rays hit;
// colliders as holders, bodies that fall and move.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public static class Physics2D
    {
        private static Collider2D[] level;

        // Every part of the level the ray meets within distance, nearest first. The floor and the walls are solid
        // beyond the arena's edges, so a ray that starts inside one meets it at distance 0.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 dir = direction.normalized;
            Camera cam = Camera.main;
            float depth = Mathf.Abs(cam.transform.position.z);
            Vector3 low = cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth));
            Vector3 high = cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth));
            if (level == null || level[0] == null)
            {
                var go = new GameObject("Level");
                Object.DontDestroyOnLoad(go);
                level = new[] { go.AddComponent<Collider2D>(), go.AddComponent<Collider2D>(), go.AddComponent<Collider2D>() };
            }
            // Each part (floor, left wall, right wall): how far inside it the origin is, and how fast the ray goes
            // further in.
            float[] inside = { low.y - origin.y, low.x - origin.x, origin.x - high.x };
            float[] rate = { -dir.y, -dir.x, dir.x };
            var hits = new List<RaycastHit2D>();
            for (int i = 0; i < level.Length; i++)
            {
                float at = inside[i] >= 0f ? 0f : rate[i] > 0f ? -inside[i] / rate[i] : float.PositiveInfinity;
                if (at <= distance) hits.Add(new RaycastHit2D { collider = level[i], distance = at, point = origin + dir * at });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public float distance { get; set; }
        public Vector2 point { get; set; }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }
        public float friction { get; set; } = 0.4f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Collision2D
    {
        public Vector2 relativeVelocity { get; set; }
    }

    public sealed class Rigidbody2D : Component
    {
        private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

        public Vector2 velocity { get; set; }

        public float angularVelocity { get; set; }

        public float gravityScale { get; set; } = 1f;

        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        internal override void OnAttached() { bodies.Add(this); }

        internal static void Simulate(float dt)
        {
            bodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody2D b in bodies.ToArray())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                Vector2 v = b.velocity;
                v.y += -9.81f * b.gravityScale * dt;
                b.velocity = v;
                Transform t = b.transform;
                t.position += new Vector3(v.x * dt, v.y * dt, 0f);
                if (b.angularVelocity != 0f) t.rotation = Quaternion.Euler(0f, 0f, b.angularVelocity * dt) * t.rotation;
            }
        }
    }
}
