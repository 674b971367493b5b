/*
 * Detects hits by polling the owner's health each tick and treating any fall since the last
 * reading as damage taken, then reflects scaled damage at the nearest enemy.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>Thorn Mail — when you're hit, a large portion of the damage is thrown back
    /// at your nearest enemy.</summary>
    public sealed class ThornMailEffect : MayhemEffect
    {
        /// <summary>
        /// -1 means no baseline yet, so the first tick after a round reset only records health
        /// instead of counting a round-start change as a hit.
        /// </summary>
        private float lastHealth = -1f;
        private float cooldown;

        protected override void OnRoundReset()
        {
            lastHealth = -1f;
        }

        protected override void Tick()
        {
            float health = Data.health;
            if (lastHealth < 0f)
            {
                lastHealth = health;
                return;
            }
            // Healing makes this negative, so it never triggers a reaction.
            float drop = lastHealth - health;
            lastHealth = health;

            if (drop > 0.5f && Time.time >= cooldown)
                React(drop);
        }

        private void React(float drop)
        {
            // The 0.2-second cooldown merges rapid successive drops.
            cooldown = Time.time + 0.2f;
            Vector3 at = Owner.transform.position;
            Vfx.Burst(at, Kind.Spike, new Color(0.85f, 0.88f, 0.95f), count: 8,
                      speed: 9f, size: 0.5f, life: 0.8f);
            Vfx.Ring(at, new Color(0.85f, 0.88f, 0.95f, 0.9f), size: 4f, life: 0.3f);

            Player target = GameApi.NearestEnemy(Owner, at);
            // The burst and ring still play without a target; only the beam, text and damage are
            // skipped.
            if (target == null) return;

            Vfx.Beam(at, target.transform.position, new Color(0.85f, 0.88f, 0.95f, 0.8f), 0.7f, 0.25f);
            // For a 20-point drop at Scale 1, 20 × 0.8 × 1 × 1.35 = 21.6 is reflected; Scale is
            // capped at 2, so at most 43.2.
            Fx.Pop(at + Vector3.up * 1.6f, "THORNS!", new Color(0.85f, 0.88f, 0.95f));

            // only the owner's client deals the bounce damage
            if (GameApi.IsOwner(Data))
                GameApi.DamagePlayer(target, drop * 0.8f * Mathf.Min(Scale, 2f) * 1.35f,
                                     target.transform.position - at, Owner);
        }
    }
}
