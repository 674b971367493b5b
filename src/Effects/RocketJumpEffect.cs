/*
 * On block, past a 5-second cooldown, plays an explosion at the owner's position regardless of
 * ownership. The owning client then moves the player up to Reach along their aim, stopping short
 * of obstacles, and blasts the starting point. Round reset clears the cooldown.
 */
using System;
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// Block to dash toward your aim and blast everything at your starting point. One button out of any fight.
    public sealed class RocketJumpEffect : MayhemEffect
    {
        const float Dash = 7f, Radius = 3.2f, Damage = 16f, Cooldown = 5f;
        static readonly Color Orange = new Color(1f, 0.6f, 0.2f);

        Action<BlockTrigger.BlockTriggerType> handler;
        float ready;

        float Reach => Dash + 1.5f * Synergy.Extra(Owner, Theme.Mobility);

        protected override void Begin()
        {
            handler = t => Go();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset() => ready = 0f;

        void Go()
        {
            if (Dead || Time.time < ready) return;
            ready = Time.time + Cooldown;

            Vector3 from = Owner.transform.position;
            Vector2 aim = Data.aimDirection;
            // With no aim, the dash goes straight up.
            if (aim.sqrMagnitude < 0.01f) aim = Vector2.up;
            aim.Normalize();

            Vfx.Explosion(from, Radius * 0.7f, 0.9f, true);
            Fx.Pop(from + Vector3.up * 1.6f, "BOOM!", Orange);

            if (!GameApi.IsOwner(Data)) return;
            // The dash stops 0.8 before whatever the probe hits: a wall 5 units out gives a
            // 4.2-unit dash, and one closer than 0.8 gives 0.
            float d = Mathf.Max(0f, GameApi.FreeDistance(from, aim, Reach) - 0.8f);
            Vector3 dest = from + (Vector3)(aim * d);
            GameApi.Teleport(Owner, dest);
            Vfx.Beam(from, dest, new Color(Orange.r, Orange.g, Orange.b, 0.8f), 1.4f, 0.3f);

            float m = Synergy.Mult(Owner, Theme.Explosive, Theme.Mobility);
            // Radius grows with the square root of the synergy multiplier and damage with the
            // multiplier itself: m = 1.44 gives radius 3.84 and damage about 23.
            Combat.Blast(Owner, from, Radius * Mathf.Sqrt(m), Damage * m, 6f, 0.7f);
        }
    }
}
