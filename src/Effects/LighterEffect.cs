/*
 * Turns each block into a short flame spray. Begin hooks Flick onto the block event; Flick opens a
 * 1.2 second window and shows the lighter visuals; Tick fires one flame bolt per interval along
 * the aim until the window closes. The active flag links these three and makes a block during a
 * spray do nothing.
 */
using System;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>Mild Mayhem: blocking flicks a lighter that sprays small flames for a moment.</summary>
    public sealed class LighterEffect : MayhemEffect
    {
        /// <summary>
        /// Spawns land at 0, 0.07, 0.14 seconds and so on. That means at most 18 flames fit in one
        /// window, and fewer when frames run late.
        /// </summary>
        private const float Duration = 1.2f, Interval = 0.07f;
        /// <summary>
        /// The delegate is kept so End removes the same delegate that Begin added.
        /// </summary>
        private Action<BlockTrigger.BlockTriggerType> handler;
        private bool active;
        private float until, next;

        protected override void Begin()
        {
            handler = delegate { Flick(); };
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset()
        {
            // This cuts a running spray short at round reset. The until value is overwritten on
            // the next Flick.
            active = false;
        }

        private void Flick()
        {
            if (Dead || active) return;
            active = true;
            until = Time.time + Duration;
            // Zero makes the first Tick after a flick spawn at once.
            next = 0f;
            Vector3 at = Owner.transform.position + Vector3.up * 1.5f;
            Vfx.Spawn(at, Kind.Lighter, Color.white, 1.6f, 320).AddComponent<Particle>()
                .Init(new Vector2(0f, 1.5f), 0f, 0.7f, 0.5f, 0f);
            Fx.Pop(at + Vector3.up * 0.8f, "*click*", new Color(1f, 0.7f, 0.25f));
            Sfx.Cue("lighter", Owner.transform.position, 0.5f, 1f, 0f);
        }

        protected override void Tick()
        {
            if (!active) return;
            // A death ends the spray instead of pausing it.
            if (Dead || Time.time >= until) { active = false; return; }
            if (Time.time < next) return;
            next = Time.time + Interval;

            Vector2 aim = Data.aimDirection;
            // An aim shorter than 0.1 falls back to straight right before it is normalized.
            if (aim.sqrMagnitude < 0.01f) aim = Vector2.right;
            aim.Normalize();
            float a = UnityEngine.Random.Range(-14f, 14f) * Mathf.Deg2Rad;
            float c = Mathf.Cos(a), s = Mathf.Sin(a);
            // This rotates the aim by a random angle within ±14 degrees. For aim (1, 0) and 14
            // degrees, d is about (0.97, 0.24).
            Vector2 d = new Vector2(aim.x * c - aim.y * s, aim.x * s + aim.y * c);
            float size = 1f + UnityEngine.Random.value * 0.6f;
            // Damage is 2.5 times Scale capped at 1.8, times the fire synergy multiplier, times
            // 1.3 with campfire. For example, Scale 2 and a multiplier of 1 give 2.5 × 1.8 × 1.3 =
            // 5.85.
            Bolt.Spawn(Owner, Pipeline.GunPosition, d * 11f,
                2.5f * Mathf.Min(Scale, 1.8f) * Synergy.Mult(Owner, Theme.Fire) * (Synergy.Has(Owner, "campfire") ? 1.3f : 1f),
                0.55f, Kind.Flame, Color.white, size, 0f, 0.9f, 0.1f, 0f, 90f, true, 0f);
        }
    }
}
