/*
 * Draws a crackling electric arc behind a followed transform. Attach can hide the bullet's
 * sprites, tags the bullet with ZapMark, and builds a wide blue glow line and a thin white core
 * line under a new object. Each LateUpdate lays both lines on the same nine points, which run back
 * from the target against its direction of travel. It refreshes the sideways jitter on a short
 * timer and throws off sparks. Once the target is destroyed, it bursts at the last seen position
 * and removes itself.
 */
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>   An electric arc that trails a tracked bullet, crackling with new jitter
    /// every few frames and snapping when the bullet is destroyed. Follows transform.position,
    /// so it works for remote bullets too.                                        </summary>
    public sealed class ZapBolt : MonoBehaviour
    {
        /// <summary>
        /// Used both for the size of the offsets array and for each line's positionCount, so the
        /// two lines always have the same number of points.
        /// </summary>
        private const int Points = 9;
        private Transform target;
        private LineRenderer glow, core;
        private Vector3 last;
        private Vector3 dir = Vector3.right;
        /// <summary>
        /// World-space distance from the head at the target to the faded tail.
        /// </summary>
        private float length = 2.4f;
        private float jitterT;
        private float spark;
        private bool hasLast;
        /// <summary>
        /// Alpha factor from Attach, applied to both line colors and to the spark tint.
        /// </summary>
        private float ghost = 1f;
        /// <summary>
        /// Last sideways offset of each point, reused on frames without a jitter refresh so the arc
        /// holds its shape in between.
        /// </summary>
        private readonly float[] offsets = new float[Points];
        private static readonly Color Blue = new Color(0.45f, 0.75f, 1f, 0.6f);

        /// <summary>   Null when effects are off, the beam material is missing or there is no bullet. </summary>
        public static ZapBolt Attach(GameObject bullet, Transform follow, bool hideBullet, float alpha = 1f)
        {
            // Returns before anything is created, so a failed attach leaves the bullet untouched.
            if (bullet == null || Visuals.Vfx.Off || BeamMat.Get() == null) return null;
            if (hideBullet)
                foreach (SpriteRenderer sr in bullet.GetComponentsInChildren<SpriteRenderer>(true))
                    sr.enabled = false;
            if (bullet.GetComponent<ZapMark>() == null) bullet.AddComponent<ZapMark>();
            var go = new GameObject("mm_zap") { transform = { position = follow.position } };
            var bolt = go.AddComponent<ZapBolt>();
            bolt.target = follow;
            bolt.ghost = alpha;
            bolt.glow = bolt.Line(new Color(Blue.r, Blue.g, Blue.b, Blue.a * alpha), 0.6f, 296);
            // Sorted one above the glow so the thin white core draws on top of it.
            bolt.core = bolt.Line(new Color(1f, 1f, 1f, alpha), 0.16f, 297);
            return bolt;
        }

        private LineRenderer Line(Color c, float width, int order)
        {
            var go = new GameObject("mm_zap_line");
            go.transform.SetParent(transform, false);
            var lr = go.AddComponent<LineRenderer>();
            lr.material = BeamMat.Get();
            lr.useWorldSpace = true;
            lr.positionCount = Points;
            lr.numCapVertices = 4;
            lr.startColor = c;
            // Alpha falls to zero toward the last point, which LateUpdate places at the far end of
            // the tail.
            lr.endColor = new Color(c.r, c.g, c.b, 0f);
            lr.widthMultiplier = width;
            lr.sortingOrder = order;
            return lr;
        }

        private void LateUpdate()
        {
            if (target == null)
            {
                // Bullet gone. The snap is the whole point of the effect.
                Visuals.Vfx.Burst(last, Visuals.Kind.Star, new Color(0.7f, 0.9f, 1f), 6, 8f, 0.3f, 0.5f);
                Destroy(gameObject);
                return;
            }
            Vector3 pos = target.position;
            if (hasLast)
            {
                Vector3 d = pos - last;
                // The heading changes only when the target moved more than 0.02 units this frame
                // (0.02 squared is 4e-4). A nearly still target keeps its previous heading, which
                // starts as +x.
                if (d.sqrMagnitude > 4e-4f) dir = d.normalized;
            }
            last = pos;
            hasLast = true;
            jitterT -= Time.deltaTime;
            bool nudge = jitterT <= 0f;
            // New offsets are rolled at most once every 0.035 seconds.
            if (nudge) jitterT = 0.035f;
            Vector3 normal = new Vector3(-dir.y, dir.x, 0f);
            for (int i = 0; i < Points; i++)
            {
                float t = i / (float)(Points - 1);
                Vector3 p = pos - dir * (length * t);
                // Example: middle point i=4 gives t=0.5, sits 1.2 units behind the target and may
                // swing up to 0.32 to either side. Points 0 and 8 get amp 0, so they stay on the
                // line.
                float amp = Mathf.Sin(t * Mathf.PI) * 0.32f;          // pinned at both ends
                float o = nudge ? (Random.value - 0.5f) * 2f * amp : offsets[i];
                offsets[i] = o;
                p += normal * o;
                p.z = 0f;
                glow.SetPosition(i, p);
                core.SetPosition(i, p);
            }
            // A spark regularly jumps off somewhere along the arc.
            spark -= Time.deltaTime;
            if (spark <= 0f)
            {
                spark = 0.06f;
                Visuals.Vfx.Burst(pos - dir * Random.Range(0f, length),
                    Visuals.Kind.Star, new Color(0.8f, 0.95f, 1f, ghost), 1, 3f, 0.2f, 0.3f);
            }
        }
    }
}
