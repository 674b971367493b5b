// Stand-in for UnityEngine's 2D physics: an empty world (rays hit nothing), colliders as holders, bodies that fall and move.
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
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D[0]; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return default(RaycastHit2D); }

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
