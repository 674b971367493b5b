/*
 * Runs a loop of temporary buffs. Tick spawns rainbow sparkles, reverts the active buff when its
 * time runs out, and rolls a new one once the interval has passed, no buff is active and a battle
 * is on. Each buff stores an undo action in revert. Revert runs on timeout, round reset and End. A
 * non-null revert marks a buff as active and blocks new rolls.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace MildMayhem.Effects
{
    /// <summary>Every few seconds rolls a random temporary buff: lower gravity, speed boost, bullet spam, rapid fire, extra damage, self-heal. Lasts 4s. Rainbow sparkles spawn around the player.</summary>
    public sealed class ChaosEffect : MayhemEffect
    {
        private const float Interval = 3.5f, Duration = 4f;
        private float timer;
        private float until;
        private float sparkle;
        private int tick;
        /// <summary>
        /// Non-null exactly while a buff is active. The self-heal case also sets it, so that roll
        /// blocks the next one too.
        /// </summary>
        private Action revert;

        protected override void OnRoundReset() { Revert(); timer = 0f; }
        protected override void End() { Revert(); }

        protected override void Tick()
        {
            if (Dead) return;
            sparkle -= Time.deltaTime;
            if (sparkle <= 0f)
            {
                sparkle = 0.12f;
                var off = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1.5f), 0f);
                Visuals.Vfx.Burst(Owner.transform.position + off, Visuals.Kind.Star, Color.HSVToRGB(UnityEngine.Random.value, 0.6f, 1f), 1, 1.5f, 0.6f, 0.45f, 0f);
            }
            if (revert != null && Time.time >= until) Revert();
            timer += Time.deltaTime;
            // timer keeps counting while a buff runs. After the 4 s buff ends, timer is already
            // past 3.5, so the next roll happens in the same frame as the revert.
            if (timer < Interval || revert != null || !MayhemEffect.BattleActive) return;
            timer = 0f;
            Trigger();
        }

        private void Revert()
        {
            // The field is cleared before invoking, so the undo cannot run twice.
            var r = revert; revert = null;
            if (r != null) r();
        }

        private void Trigger()
        {
            // The seed combines the view id with a counter that rises on each roll.
            int seed = GameApi.ViewId(Data) * 31337 + (++tick) * 7727;
            Random rnd = Rand.Make(seed);
            until = Time.time + Duration;
            Vector3 pos = Owner.transform.position + Vector3.up * 1.6f;
            // The hue draw comes first from rnd. Moving it after Next(6) would change which buff a
            // given seed picks.
            Visuals.Vfx.Ring(Owner.transform.position, Color.HSVToRGB((float)rnd.NextDouble(), 0.6f, 1f), 6f, 0.5f);
            switch (rnd.Next(6))
            {
                case 0: // lower gravity
                    float g = -0.7f;
                    Data.stats.gravity += g;
                    revert = () => Data.stats.gravity -= g;
                    Fx.Pop(pos, "???", Color.magenta);
                    Visuals.Sfx.Cue("only_claude_knows", Owner.transform.position, 0.5f);
                    break;
                case 1: // faster movement
                    float s = 1.2f;
                    Data.stats.movementSpeed += s;
                    revert = () => Data.stats.movementSpeed -= s;
                    Fx.Pop(pos, "ZOOM", Color.cyan);
                    break;
                case 2: // bullet weather
                    Gun.numberOfProjectiles += 5;
                    Gun.spread += 0.12f;
                    revert = () => { Gun.numberOfProjectiles = Mathf.Max(1, Gun.numberOfProjectiles - 5); Gun.spread = Mathf.Max(0f, Gun.spread - 0.12f); };
                    Fx.Pop(pos, "BULLET WEATHER", Color.yellow);
                    break;
                case 3: // turbo machine gun
                    Gun.attackSpeed *= 0.4f;
                    // Multiplying by 2.5 undoes ×0.4, since 0.4 × 2.5 = 1.
                    revert = () => Gun.attackSpeed *= 2.5f;
                    Fx.Pop(pos, "TURBO", Color.red);
                    break;
                case 4: // 2.5x damage on every shot
                    Gun.damage *= 2.5f;
                    revert = () => Gun.damage /= 2.5f;
                    Fx.Pop(pos, "RAGE", new Color(1f, 0.3f, 0.2f));
                    break;
                default: // self-heal
                    revert = () => { };
                    if (GameApi.IsOwner(Data)) GameApi.HealPct(Owner, 30f);
                    Fx.Pop(pos, "FULL HEAL?", Color.green);
                    break;
            }
        }
    }
}
