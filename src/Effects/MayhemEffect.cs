/*
 * Base for per-player card effects, kept as components on the player's GameObject and tracked in a
 * static list. Apply either adds an effect or, if one of that type is already there, raises its
 * Stacks. Static battle and round hooks fan out to every tracked effect through virtual methods,
 * with each call wrapped so one failing effect doesn't stop the rest. Unity's Update and OnDestroy
 * drive Tick and End.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Effects
{
    public abstract class MayhemEffect : MonoBehaviour
    {
        // ---------- registration ----------

        private static readonly List<MayhemEffect> All = new List<MayhemEffect>();

        public static bool BattleActive { get; private set; } = true;
        public static int Fight { get; private set; }

        /// <summary>
        /// A second Apply of the same type adds no component; it raises Stacks and calls
        /// StacksChanged on the existing one.
        /// </summary>
        public static T Apply<T>(Player p, Gun gun, GunAmmo ammo, CharacterData data, Block block) where T : MayhemEffect
        {
            T e = p.gameObject.GetComponent<T>();
            if (e != null)
            {
                e.Stacks++;
                try { e.StacksChanged(); } catch (Exception ex) { Guard.Report(typeof(T).Name + " stacks", ex); }
                return e;
            }
            e = p.gameObject.AddComponent<T>();
            e.Owner = p;
            e.Data = data;
            e.Gun = gun;
            e.Ammo = ammo;
            e.Block = block;
            // All fields are filled before Begin, so subclasses can subscribe to Block or Pipeline
            // inside Begin.
            e.Pipeline = ShotPipeline.For(gun, ammo);
            All.Add(e);
            BlockHooks.Ensure();
            Plugin.Log.LogInfo("Effect added: " + typeof(T).Name);
            try { e.Begin(); } catch (Exception ex) { Guard.Report(typeof(T).Name + " begin", ex); }
            return e;
        }

        public static void ResetAllForNewRound()
        {
            // This iterates a snapshot because a callback may destroy effects, and OnDestroy
            // removes them from All.
            foreach (MayhemEffect e in All.ToArray())
            {
                if (e == null) continue;
                try { e.OnRoundReset(); } catch (Exception ex) { Guard.Report(e.GetType().Name + " reset", ex); }
            }
        }

        private static int startLogs;
        private static int endLogs;

        public static void BattleStarted()
        {
            // The post-increment caps this log line at the first three battles.
            if (startLogs++ < 3) Plugin.Log.LogInfo("Battle start hook fired");
            BattleActive = true;
            // Counts battles since the last DestroyAll, which sets it back to 0.
            Fight++;
            foreach (MayhemEffect e in All.ToArray())
            {
                if (e == null) continue;
                try { e.OnBattleStart(); } catch (Exception ex) { Guard.Report(e.GetType().Name + " battle start", ex); }
            }
        }

        public static void BattleEnded()
        {
            if (endLogs++ < 3) Plugin.Log.LogInfo("Battle end hook fired");
            BattleActive = false;
            foreach (MayhemEffect e in All.ToArray())
            {
                if (e == null) continue;
                try { e.OnBattleEnd(); } catch (Exception ex) { Guard.Report(e.GetType().Name + " battle end", ex); }
            }
        }

        // game-over wipe: destroy every effect
        public static void DestroyAll()
        {
            foreach (MayhemEffect e in All.ToArray())
                if (e != null) Destroy(e);
            All.Clear();
            BlockHooks.Reset();
            Fight = 0;
        }

        public static void DestroyFor(Player p)
        {
            foreach (MayhemEffect e in All.ToArray())
                if (e != null && e.Owner == p) DestroyImmediate(e);
        }

        // ---------- instance ----------

        public int Stacks { get; private set; } = 1;

        protected Player Owner;
        protected CharacterData Data;
        protected Gun Gun;
        protected GunAmmo Ammo;
        protected Block Block;
        protected ShotPipeline Pipeline;

        public ShotPipeline PipelineOf => Pipeline;

        // How one copy scales with stacking. 1 + 0.65 + 0.4225 ... -> diminishing total
        protected float Scale
        {
            // Each extra stack adds 0.65 of the previous one: 1 stack gives 1, 2 give 1.65, 3 give
            // 2.0725, and the total never reaches about 2.857.
            get
            {
                float total = 0f;
                float each = 1f;
                for (int i = 0; i < Stacks; i++)
                {
                    total += each;
                    each *= 0.65f;
                }
                return total;
            }
        }

        // Speed-up for timed effects; their interval is divided by it.
        protected virtual float Rate => 1f;

        /// <summary>
        /// An effect with no CharacterData counts as dead.
        /// </summary>
        protected bool Dead => Data == null || Data.dead;

        protected virtual void Begin() { }
        protected virtual void StacksChanged() { }
        protected virtual void OnRoundReset() { }
        protected virtual void OnBattleStart() { }
        protected virtual void OnBattleEnd() { }
        protected virtual void End() { }
        protected virtual void Tick() { }

        private void Update()
        {
            // A throwing Tick is reported and retried on the next frame.
            try { Tick(); }
            catch (Exception ex) { Guard.Report(GetType().Name, ex); }
        }

        private void OnDestroy()
        {
            try { End(); }
            catch (Exception ex) { Guard.Report(GetType().Name + " end", ex); }
            // End runs before removal, so End still sees the effect's fields.
            All.Remove(this);
        }
    }
}
