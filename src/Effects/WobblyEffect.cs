using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>Bullets weave perpendicular to their travel, alternating side each shot; the weave widens
    /// with stacks (capped). Bullets get a rainbow star skin.</summary>
    public sealed class WobblyEffect : MayhemEffect
    {
        private int shots;
        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }

        private void Mod(ShotContext c)
        {
            // Amplitude is 0.5 + 0.1 per stack, capped at 0.9: 2 stacks give 0.7, 4 or more give
            // 0.9. The sign flips on every bullet, so neighbours weave to opposite sides. `shots`
            // is never reset, so this alternation carries across rounds.
            c.Bullet.AddComponent<BulletWobble>().Init(Mathf.Min(0.5f + 0.1f * Stacks, 0.9f), shots++ % 2 == 0 ? 1f : -1f);
            GameObject trail = Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Star, Color.white, 0.9f, 360f, 0f,
                Visuals.Kind.Dot, null, 0.4f, Visuals.Kind.Star);
            // Skin can return null, and the tint is only attached when a trail exists.
            if (trail != null) trail.AddComponent<Visuals.RainbowTint>();
        }
    }

    /// <summary>Displaces the bullet perpendicular to its travel by A·ω·cos(ωt)·dt per frame with
    /// ω = 11. Does nothing while the bullet is not moving.</summary>
    public sealed class BulletWobble : MonoBehaviour
    {
        private const float Freq = 11f;
        private MoveTransform mt;
        private float amp;
        private float sign;
        private float t;

        /// <summary>
        /// If the bullet has no MoveTransform, `mt` stays null and Update does nothing.
        /// </summary>
        public void Init(float amplitudeUnits, float s) { amp = amplitudeUnits; sign = s; mt = GetComponentInChildren<MoveTransform>(); }

        private void Update()
        {
            if (mt == null) return;
            Vector2 v = mt.velocity;
            // Below 0.1 u/s the perpendicular is unreliable. `t` also pauses here, so the phase
            // resumes where it stopped.
            if (v.sqrMagnitude < 0.01f) return;
            t += Time.deltaTime;
            Vector2 n = new Vector2(-v.y, v.x).normalized;
            // This is the derivative of A·sin(ωt), so the summed offset stays within ±A of the
            // straight path. The peak sideways speed is A·ω, e.g. 0.7·11 = 7.7 u/s.
            float delta = sign * amp * Freq * Mathf.Cos(Freq * t) * Time.deltaTime;
            transform.position += (Vector3)(n * delta);
        }
    }

    /// <summary>Every few volleys (4, fewer with stacks, at least 2) refunds one ammo. Pink, blue and
    /// gold candy bursts at the gun, a FREE! pop label and a chime.</summary>
    public sealed class PunchCardEffect : MayhemEffect
    {
        private int count;
        protected override void Begin() { Pipeline.AfterVolley += OnVolley; }
        protected override void End() { if (Pipeline != null) Pipeline.AfterVolley -= OnVolley; }
        protected override void OnRoundReset() { count = 0; }

        private void OnVolley()
        {
            // The threshold is max(2, 4 − stacks): every 4th volley at 0 stacks, every 3rd at 1,
            // every 2nd from 2 up.
            if (++count < Mathf.Max(2, 4 - Stacks)) return;
            count = 0;
            Pipeline.LastRefundFrame = Time.frameCount;
            // The refund never exceeds maxAmmo.
            GameApi.SetAmmo(Ammo, Mathf.Min(Ammo.maxAmmo, GameApi.GetAmmo(Ammo) + 1)); // one stock back after the volley spent it
            Vector3 p = Pipeline.GunPosition;
            Visuals.Vfx.Burst(p, Visuals.Kind.Candy, new Color(1f, 0.4f, 0.6f), 4, 6f, 0.7f, 0.6f, 8f);
            Visuals.Vfx.Burst(p, Visuals.Kind.Candy, new Color(0.4f, 0.8f, 1f), 4, 6f, 0.7f, 0.6f, 8f);
            Visuals.Vfx.Burst(p, Visuals.Kind.Candy, new Color(1f, 0.9f, 0.3f), 4, 6f, 0.7f, 0.6f, 8f);
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "FREE!", Color.green);
            Visuals.Sfx.Cue("punch_card", Owner.transform.position, 0.5f);
        }
    }
}
