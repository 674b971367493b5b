/*
 * A block opens a 3-second window, Pipeline.Modify boosts shots fired while it is open, and
 * AfterVolley zeroes it again, so the boost is spent on one volley. A ChargeAura shows the armed
 * state each Tick. Round reset clears the window, and End removes every subscription.
 */
using System;
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// A successful block arms you. Your next shot hits harder and flies faster.
    public sealed class CounterPunchEffect : MayhemEffect
    {
        const float Window = 3f;
        const float DamageBonus = 0.8f;
        const float SpeedBonus = 0.3f;

        Action<BlockTrigger.BlockTriggerType> handler;
        float until;
        ChargeAura aura;

        protected override void Begin()
        {
            handler = t => Arm();
            Block.BlockAction += handler;
            Pipeline.Modify += Mod;
            Pipeline.AfterVolley += Consume;
            aura = ChargeAura.Create(Owner, new Color(0.6f, 0.85f, 1f));
        }

        protected override void End()
        {
            if (Block != null && handler != null) Block.BlockAction -= handler;
            if (aura != null) UnityEngine.Object.Destroy(aura.gameObject);
            // The block handler and the aura are released before this early return, so they are
            // cleaned up even when Pipeline is gone.
            if (Pipeline == null) return;
            Pipeline.Modify -= Mod;
            Pipeline.AfterVolley -= Consume;
        }

        protected override void OnRoundReset() => until = 0f;

        protected override void Tick()
        {
            if (aura != null) aura.Level = !Dead && Time.time < until ? 1f : 0f;
        }

        void Arm()
        {
            until = Time.time + Window;
            Vfx.Ring(Owner.transform.position, new Color(0.5f, 0.8f, 1f, 0.9f), 3.5f, 0.4f);
        }

        void Mod(ShotContext c)
        {
            if (Time.time >= until) return;
            // Scale is capped at 1.5: with Scale 1 and a synergy multiplier of 1, damage is
            // multiplied by 1.8; with Scale 2 it becomes 1 + 0.8 × 1.5 = 2.2.
            c.DamageMult *= 1f + DamageBonus * Mathf.Min(Scale, 1.5f) * Synergy.Mult(Owner, Theme.Guard);
            c.SpeedMult *= 1f + SpeedBonus;

            var cyan = new Color(0.6f, 0.85f, 1f);
            Vfx.Skin(c.Bullet, Kind.Bolt, cyan, 1.4f,
                trailTint: new Color(cyan.r, cyan.g, cyan.b, 0.6f), trailKind: Kind.Dot,
                burstKind: Kind.Star, burstCount: 4);

            if (c.FirstInVolley) Vfx.Ring(Pipeline.GunPosition, cyan, 3f, 0.3f);
        }

        void Consume() => until = 0f;
    }
}
