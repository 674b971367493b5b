using System;
using UnityEngine;

namespace MildMayhem.Effects
{
    // =============================================================================
    // Effect base classes. Each one is a reusable duty pattern.
    //
    // A new card picks the pattern, supplies the item(s), and points at the base.
    // The fight logic itself is never copied.
    //
    //   MmBlockEffect    proc with cooldown, fired from BlockTrigger
    //   MmVolleyEffect   every Nth shot, fired after Pipeline.AfterVolley
    //   MmHurtEffect     fired when the owner loses more than a threshold
    //   MmFlavorEffect   a fight-start cue: sound + burst + word
    //   MmTimedEffect    on a timer
    // =============================================================================

    // Proc with cooldown, fired from the owner's BlockTrigger (any trigger).
    public abstract class MmBlockEffect : MayhemEffect
    {
        private System.Action<BlockTrigger.BlockTriggerType> handler;
        private float ready;

        protected abstract void OnBlock();
        protected virtual float Cooldown => 5f;

        protected override void Begin()
        {
            // The trigger type is ignored, so any block trigger counts.
            handler = (BlockTrigger.BlockTriggerType t) => { Triggered(); };
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            // Block may already be gone at teardown.
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset() { ready = 0f; }

        private void Triggered()
        {
            // ready is an absolute time. Resetting it to 0 each round lets the first block of a
            // round always proc.
            if (Dead || Time.time < ready) return;
            // The cooldown starts at the proc. Blocks during the cooldown are dropped, not queued.
            ready = Time.time + Cooldown;
            OnBlock();
        }
    }

    // Counts shots; fires on every Nth via Pipeline.AfterVolley.
    public abstract class MmVolleyEffect : MayhemEffect
    {
        protected int Count;

        protected abstract int Every { get; }
        protected abstract void OnShot();

        protected override void Begin() { Pipeline.AfterVolley += Shot; }

        protected override void End()
        {
            if (Pipeline != null) Pipeline.AfterVolley -= Shot;
        }

        protected override void OnRoundReset() { Count = 0; }

        private void Shot()
        {
            // With Every = 3 it fires on shots 3, 6, 9. Shots taken while dead do not count.
            if (Dead || ++Count < Every) return;
            Count = 0;
            OnShot();
        }
    }

    // Fires when the owner loses more than half a point of health in a frame.
    public abstract class MmHurtEffect : MayhemEffect
    {
        /// <summary>
        /// -1 means no sample yet. The first frame after a reset only records health, so a change
        /// across rounds is not read as a hit.
        /// </summary>
        private float last = -1f;

        protected abstract void OnHurt(float pctLost);

        protected override void OnRoundReset() { last = -1f; }

        protected override void Tick()
        {
            float h = Data.health;
            // The 0.5 threshold is in absolute health, and the loss is reported as a percent of
            // max health (floored at 1). Max 100 going from 100 to 70 reports 30.
            if (last >= 0f && h < last - 0.5f && !Dead && BattleActive)
                OnHurt((last - h) / Mathf.Max(1f, GameApi.MaxHealth(Data)) * 100f);
            // last updates even while dead or between battles, so drops at those times are never
            // reported later.
            last = h;
            Step();
        }

        // Per-frame hook, run after the health check.
        protected virtual void Step() { }
    }

    // A fight-start cue: sound + burst + word over the head.
    public abstract class MmFlavorEffect : MayhemEffect
    {
        /// <summary>
        /// Starts at 0, so the first ambient cue plays on the first tick of the battle.
        /// </summary>
        private float ambient;

        // Sound / word / icon / tint of the cue.
        protected abstract string SoundId { get; }
        protected abstract string Word { get; }
        protected abstract Visuals.Kind Icon { get; }
        protected abstract Color Tint { get; }
        // Which of the four intro patterns to play.
        protected abstract int Pattern { get; }

        protected override void OnBattleStart()
        {
            if (Dead) return;
            Vector3 p = Owner.transform.position;
            Visuals.Sfx.Cue(SoundId, p, volume: 0.35f);
            Fx.Pop(p + Vector3.up * 1.6f, Word, Tint);
            Visuals.Vfx.Ring(p, Tint, 5f, 0.45f);
            switch (Pattern)
            {
                case 0:   // confetti
                    Visuals.Vfx.Ring(p, Color.white, 3f, 0.3f);
                    Visuals.Vfx.Burst(p, Icon, Tint, 10, 7f, 0.7f, 0.9f, 1f); break;
                case 1:   // up
                    Visuals.Vfx.Burst(p, Icon, Tint, 14, 3f, 1.1f, 0.7f, -0.5f); break;
                case 2:   // coin drop
                    Visuals.Vfx.Burst(p + Vector3.down * 0.6f, Icon, Tint, 12, 2.5f, 1f, 0.8f, -4f); break;
                default:  // round start
                    Visuals.Vfx.Ring(p, Tint, 8f, 0.6f);
                    Visuals.Vfx.Ring(p, Color.white, 4f, 0.35f);
                    Visuals.ShakeFx.Kick(0.1f, 0.15f); break;
            }
        }

        protected override void Tick()
        {
            if (Dead || !BattleActive || Visuals.Vfx.Off) return;
            ambient -= Time.deltaTime;
            if (ambient > 0f) return;
            Vector3 p = Owner.transform.position;
            switch (Pattern)
            {
                case 0: ambient = 1.4f;   // a low calm heartbeat
                    Visuals.Vfx.Ring(p, new Color(Tint.r, Tint.g, Tint.b, 0.5f), 3.2f, 0.5f); break;
                case 1: ambient = 0.3f;   // drifting letters
                    Visuals.Vfx.Burst(p + (Vector3)(UnityEngine.Random.insideUnitCircle * 1.2f), Icon, Tint, 1, 1f, 0.6f, 0.5f, -0.5f); break;
                case 2: ambient = 0.35f;  // a slow coin fall
                    Visuals.Vfx.Burst(p + new Vector3(UnityEngine.Random.Range(-0.6f, 0.6f), -0.7f, 0f), Icon, Tint, 1, 0.5f, 0.9f, 0.6f, -3f); break;
                default: ambient = 1.6f;  // a clock pulse
                    Visuals.Vfx.Ring(p, new Color(Tint.r, Tint.g, Tint.b, 0.4f), 2.6f, 0.7f); break;
            }
        }
    }

    // Timer tick.
    public abstract class MmTimedEffect : MayhemEffect
    {
        protected float timer;
        protected abstract float Interval { get; }

        protected override void OnRoundReset() { timer = 0f; }

        protected override void Tick()
        {
            if (Dead || !BattleActive) return;
            timer += Time.deltaTime;
            // Interval 4 with Rate 2 fires every 2 s. The timer goes back to 0, so any leftover
            // time is discarded.
            if (timer < Interval / Rate) return;
            timer = 0f;
            // The timer runs on every machine but only the owner fires. Since it resets either
            // way, all machines stay in step.
            if (!GameApi.IsOwner(Data)) return;
            Fire();
        }

        protected abstract void Fire();
    }
}
