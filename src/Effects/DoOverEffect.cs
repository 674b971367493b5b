/*
 * Rewinds the owner when they block. Tick records the owner's position every 0.1 s into a rolling
 * history. The handler that Begin subscribes to Block.BlockAction calls Rewind, which runs on an 8
 * s cooldown. Rewind plays effects, teleports to the oldest sample when the history is old enough,
 * and then heals. End unsubscribes the handler, and OnRoundReset clears both the history and the
 * cooldown.
 */
using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>Do-Over — blocking rewinds you: teleports back to where you were 3s ago, and heals 20% health.</summary>
    public sealed class DoOverEffect : MayhemEffect
    {
        private const float Back       = 3f;
        private const float Cooldown   = 8f;
        private const float HealAmount = 20f;
        private static readonly Color Cyan = new Color(0.50f, 0.90f, 1f);

        private struct Sample { public float T; public Vector3 P; }

        /// <summary>
        /// Samples are appended in time order, so history[0] is always the oldest one.
        /// </summary>
        private readonly List<Sample> history = new List<Sample>();
        private Action<BlockTrigger.BlockTriggerType> handler;
        /// <summary>
        /// sampleAt is the time of the next sample and ready is the earliest time Rewind may fire;
        /// both start at 0.
        /// </summary>
        private float sampleAt, ready;

        protected override void Begin()
        {
            // The lambda is stored so End can remove the same delegate. The block trigger type is
            // ignored.
            handler = _ => Rewind();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            if (Block != null && handler != null) { Block.BlockAction -= handler; }
        }

        protected override void OnRoundReset()
        {
            history.Clear();
            ready = 0f;
        }

        protected override void Tick()
        {
            // Only the owning client records samples, so on other clients history stays empty and
            // the teleport branch never runs.
            if (Dead || !GameApi.IsOwner(Data) || Time.time < sampleAt) { return; }
            sampleAt = Time.time + 0.1f;
            history.Add(new Sample { T = Time.time, P = Owner.transform.position });
            // Keeps samples up to 3.5 s old. At 0.1 s spacing that is about 35 entries, so the
            // destination is roughly 3.5 s back.
            while (history.Count > 0 && Time.time - history[0].T > Back + 0.5f) { history.RemoveAt(0); }
        }

        private void Rewind()
        {
            // The cooldown is spent even when the teleport branch below is skipped.
            if (Dead || Time.time < ready) { return; }
            ready = Time.time + Cooldown;
            Vector3 at = Owner.transform.position;
            Vfx.Burst(at, Kind.Clock, Color.white, 3, 4f, 0.8f, 1f, -2f);
            Vfx.Ring(at, Cyan, 4f, 0.4f);
            // The oldest sample must be at least 1.5 s old. For example, a block 1 s after a round
            // reset heals but does not teleport.
            if (GameApi.IsOwner(Data) && history.Count > 0 && Time.time - history[0].T >= Back - 1.5f)
            {
                Vector3 dest = history[0].P;
                GameApi.Teleport(Owner, dest);
                Vfx.Beam(at, dest, new Color(Cyan.r, Cyan.g, Cyan.b, 0.7f), 1f, 0.4f);
                Vfx.Ring(dest, Cyan, 4f, 0.4f);
                Vfx.Burst(dest, Kind.Clock, Color.white, 3, 4f, 0.8f, 1f, -2f);
                // Clearing the history stops the next rewind from returning along the trail that
                // was just skipped.
                history.Clear();
            }
            GameApi.HealPct(Owner, HealAmount);
            Fx.Pop(at + Vector3.up * 1.6f, "DO-OVER!", Cyan);
        }
    }
}
