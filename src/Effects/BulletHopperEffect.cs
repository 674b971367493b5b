/*
 * Hooks the owner's block so that, past a 0.6-second cooldown, the most recently fired bullet
 * becomes a teleport target. Rings and bursts play at both ends regardless of ownership, but only
 * the owning client moves the player. The bullet is then removed, so each bullet gives one hop.
 */
using System;
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// Block while one of your bullets is in flight to teleport to it. Each bullet is one hop.
    public sealed class BulletHopperEffect : MayhemEffect
    {
        /// <summary>
        /// Kept so End can unsubscribe the same delegate instance Begin added.
        /// </summary>
        Action<BlockTrigger.BlockTriggerType> handler;
        float next;

        protected override void Begin()
        {
            handler = t => Hop();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        void Hop()
        {
            var bullet = Pipeline.LastBullet;
            if (bullet == null || Dead || Time.time < next) return;
            next = Time.time + 0.6f;

            Vector3 from = Owner.transform.position, to = bullet.transform.position;
            var c = new Color(0.5f, 0.9f, 1f);
            Vfx.Ring(from, c, 4f, 0.4f);
            Vfx.Burst(from, Kind.Star, c, 8, 7f, 0.5f, 0.7f, 0.0f);
            Vfx.Ring(to, c, 4f, 0.4f);
            Vfx.Burst(to, Kind.Star, c, 8, 7f, 0.5f, 0.7f, 0.0f);

            if (GameApi.IsOwner(Data)) GameApi.Teleport(Owner, to);
            Vfx.Ring(to, new Color(0.5f, 0.9f, 1f, 0.9f), 7f, 0.35f);
            Sfx.PlayAt(Snd.Zap, to, 0.5f, 1.4f);

            GameApi.RemoveBullet(bullet);
            Fx.Pop(to + Vector3.up * 1.6f, "HOP!", c);
        }
    }
}
