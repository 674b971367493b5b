using MildMayhem.Effects;
using UnityEngine;

namespace MildMayhem.Visuals
{
    // Effect parts used by Vfx: pulsing rings, flying particles, and per-bullet skin following + spin + trail + burst.
    internal sealed class PulseRing : MonoBehaviour
    {
        private float life, t, size;
        private Color tint;
        private SpriteRenderer sr;

        public void Init(float lifeTime, float baseSize, Color color)
        {
            // The floor keeps t / life from dividing by zero.
            life = Mathf.Max(0.05f, lifeTime);
            size = baseSize;
            tint = color;
            sr = GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            t += Time.deltaTime;
            if (t >= life) { Destroy(gameObject); return; }
            float f = t / life;
            float pulse = 1f + 0.10f * Mathf.Sin(t * (10f + 20f * f)); // the ring throbs faster as it swells
            // Grows from 35% to full size by f = 0.625 and holds; the pulse adds ±10% at a rate
            // rising from 10 to 30 radians per second.
            float k = size * (0.35f + 0.65f * Mathf.Min(1f, f * 1.6f)) * pulse; // swell to size then hold
            transform.localScale = new Vector3(k, k, 1f);
            if (sr != null)
            {
                // Alpha rises from 35% to full, so the ring brightens rather than fades before it
                // vanishes.
                sr.color = new Color(tint.r, tint.g, tint.b, tint.a * (0.35f + 0.65f * f));
            }
        }
    }

    internal sealed class Particle : MonoBehaviour
    {
        private Vector2 vel;
        private float gravity, t, life, startScale, endScale, baseAlpha, spin;
        private SpriteRenderer sr;

        public void Init(Vector2 v, float g, float lifeTime, float end, float spinSpeed)
        {
            vel = v; gravity = g; life = Mathf.Max(0.05f, lifeTime); endScale = end;
            // The start scale is read now, so the caller must set the sprite's size before Init.
            startScale = transform.localScale.x;
            spin = spinSpeed;
            sr = GetComponent<SpriteRenderer>();
            baseAlpha = sr != null ? sr.color.a : 1f;
        }

        private void Update()
        {
            t += Time.deltaTime;
            float f = t / life;
            if (f >= 1f) { Destroy(gameObject); return; }
            // Positive gravity pulls down, negative lifts.
            vel.y -= gravity * Time.deltaTime;
            transform.position += (Vector3)(vel * Time.deltaTime);
            if (spin != 0f) { transform.Rotate(0f, 0f, spin * Time.deltaTime); }
            float s = Mathf.Lerp(startScale, endScale, f);
            transform.localScale = new Vector3(s, s, 1f);
            if (sr != null)
            {
                Color c = sr.color;
                // At f = 0.75, for example, alpha is half the base.
                c.a = baseAlpha * (f < 0.5f ? 1f : (2f * (1f - f))); // hold then fade out
                sr.color = c;
            }
        }
    }

    // Per-bullet skin animation — rendering only, no game logic, no movement changes.
    // Follows its bullet (with spin, facing its heading and a resting angle), optionally leaves sparkles behind, and bursts when the bullet is gone.
    internal sealed class SkinFx : MonoBehaviour
    {
        public bool Follow;
        public Transform Target;
        public float Spin;        // degrees per second
        public float BaseRot;     // degrees, resting rotation added on top of the heading
        public bool HasTrail;
        public Kind TrailKind; public Color TrailTint; public float TrailSize;
        public Kind BurstKind; public Color BurstTint; public int BurstCount;

        private float trailTimer, heading, spinAcc;
        private Vector3 last;
        private bool hasLast;

        // LateUpdate runs after the bullet and its movement scripts update, so we read the bullet's final position and just move the effect to match.
        private void LateUpdate()
        {
            Vector3 pos = transform.position;
            if (Follow)
            {
                // Unity reports a destroyed bullet as null here; the burst comes before the
                // effect's own Destroy.
                if (Target == null) { Finish(); Destroy(gameObject); return; } // the bullet is gone (hit something / exploded) → leave a last burst, then go
                pos = new Vector3(Target.position.x, Target.position.y, 0f);
                Vector3 delta = pos - last;
                // Needs a previous position and a move over 0.001 units; otherwise the last
                // heading stays, so a paused bullet doesn't snap to zero.
                if (hasLast && delta.sqrMagnitude > 1e-6f) { heading = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg; } // face where it's going
                spinAcc += Spin * Time.deltaTime;
                transform.position = pos;
                transform.rotation = Quaternion.Euler(0f, 0f, heading + BaseRot + spinAcc);
            }
            else if (Spin != 0f) // not tied to a bullet — just spin.
            {
                transform.Rotate(0f, 0f, Spin * Time.deltaTime);
            }
            last = pos;
            hasLast = true;

            if (!HasTrail || Vfx.Off) { return; }
            trailTimer -= Time.deltaTime;
            if (trailTimer > 0f) { return; }
            // The timer is reset, not accumulated, so at most one sparkle is dropped per frame.
            trailTimer = 0.03f; // ~33 sparkles/sec
            Vfx.Spawn(pos, TrailKind, TrailTint, TrailSize, 270).AddComponent<Particle>().Init(Vector2.zero, 0f, 0.3f, 0f, 0f);
        }

        // The bullet was just destroyed: burst at its last known position.
        private void Finish()
        {
            // An effect whose bullet vanished before its first LateUpdate has no last position and
            // leaves no burst.
            if (BurstCount <= 0 || Vfx.Off || !hasLast) { return; }
            Vfx.Burst(last, BurstKind, BurstTint, BurstCount, 6f, 0.5f, 0.6f, 4f);
            Vfx.Ring(last, new Color(BurstTint.r, BurstTint.g, BurstTint.b, 0.8f), 2f, 0.3f);
        }
    }
}
