/*
 * Spawns a spinning hole effect that drags bullets that are not friendly toward its center,
 * removes those that reach the core, and chips nearby enemies every half second. Create builds the
 * visual and attaches this component with its owner and pipeline. Update runs the per-frame step
 * and destroys the object if that step throws. After a fixed lifetime the hole explodes and
 * destroys itself. Damage ticks and the final blast run only where the owner is local.
 */
using UnityEngine;

namespace MildMayhem.Effects
{
    // A singularity. Pulls nearby balls in, chips nearby enemies, then detonates.
    public sealed class BlackHole : MonoBehaviour
    {
        private static readonly Color Purple = new Color(0.75f, 0.55f, 1f);
        private const float PullRadius = 7f;
        private const float DamageRadius = 3.2f;
        private const float Life = 3.5f;

        private Player owner;
        private ShotPipeline pipeline;
        private float age;
        private float tick;

        public static void Create(Player owner, ShotPipeline pipeline, Vector3 pos)
        {
            var go = Visuals.Vfx.Spawn(pos, Visuals.Kind.Hole, Color.white, 3f, 235);
            // Keep it spinning.
            var spin = go.AddComponent<Visuals.SkinFx>();
            spin.Spin = -240f;
            var bh = go.AddComponent<BlackHole>();
            bh.owner = owner;
            bh.pipeline = pipeline;
            Visuals.Vfx.Ring(pos, Purple, PullRadius, .5f);
            Visuals.Sfx.Cue("boomerang_bullets", pos, 0.5f, 1f, 0f);
        }

        private void Update()
        {
            try { Step(); }
            catch (System.Exception e) { MildMayhem.Guard.Report("black hole", e); Destroy(gameObject); }
        }

        private void Step()
        {
            float dt = Time.deltaTime;
            age += dt;
            var center = transform.position;

            if (age >= Life)
            {
                Visuals.Vfx.Explosion(center, 4.2f, 1.2f, true);
                Visuals.Vfx.Ring(center, Purple, 9f, .5f);
                if (GameApi.IsMine(owner))
                {
                    float explosive = Synergy.Mult(owner, Theme.Explosive);
                    // Radius grows with the square root of the explosive multiplier and damage
                    // grows linearly, so a multiplier of 4 gives radius 6.4 and damage 48.
                    Combat.Blast(owner, center, DamageRadius * Mathf.Sqrt(explosive), 12f * explosive, 6f, .7f);
                }
                Destroy(gameObject);
                return;
            }

            // Suck in enemy balls; those that reach the core are removed.
            foreach (var h in GameApi.Bullets())
            {
                if (h == null) continue;
                var p = h.transform.position;
                float d = (p - center).magnitude;
                // Friendly bullets and any beyond 7 units are left alone.
                if (d > PullRadius || GameApi.IsFriendlyBullet(h, owner, pipeline)) continue;
                // Inside 0.8 units a bullet is removed. A bullet at the pull edge moves 16 units
                // per second and reaches the core in about 0.39 s.
                if (d < .8f)
                {
                    Visuals.Vfx.Burst(p, Visuals.Kind.Dot, Purple, 2, 3f, .3f, .3f);
                    GameApi.RemoveBullet(h);
                }
                else h.transform.position = Vector3.MoveTowards(p, center, 16f * dt);
            }

            tick -= dt;
            if (tick <= 0f)
            {
                // tick starts at zero, so the first damage lands on the first frame.
                tick = .5f;
                if (GameApi.IsMine(owner)) Hurt(center, 5f);
            }
        }

        private void Hurt(Vector3 c, float pct)
        {
            foreach (var pl in GameApi.Players())
            {
                if (!GameApi.IsEnemy(owner, pl)) continue;
                // Converting to Vector2 drops z, so distance is measured in the XY plane.
                Vector2 off = pl.transform.position - c;
                if (off.magnitude <= DamageRadius) GameApi.DamagePct(pl, pct, -off, owner);
            }
        }
    }
}
