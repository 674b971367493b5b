using BepInEx;
using MildMayhem.Effects;
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Linq;
using UnboundLib;
using UnboundLib.Cards;
using UnboundLib.Utils.UI;
using UnityEngine;
using UnityEngine.UI;
using static CardChoice;
using static HealthHandler;
using MildMayhem.Cards;
using MildMayhem.Visuals;

namespace MildMayhem
{
    namespace Effects
    {
        /// <summary>
        /// Every seventh volley spins a slot machine; the result is shown at once and paid out 1.4
        /// s later in Tick.
        /// </summary>
        public sealed class SlotMachineEffect : MayhemEffect
        {
            int volleys, spins, boost, pending;
            float resolveAt = -1f;
            bool usedBoost;

            protected override void Begin()
            {
                Pipeline.AfterVolley += OnVolley;
                Pipeline.Modify += Mod;
            }

            protected override void End()
            {
                if (Pipeline == null) return;
                Pipeline.AfterVolley -= OnVolley;
                Pipeline.Modify -= Mod;
            }

            protected override void OnRoundReset()
            {
                // A spin still turning when the round resets is dropped here; pending is left as
                // is, but nothing reads it until a new spin overwrites it.
                volleys = 0;
                boost = 0;
                resolveAt = -1f;
            }

            void Mod(ShotContext c)
            {
                // Applies a 1.6× damage multiplier to every bullet while hot-streak charges
                // remain.
                if (boost <= 0) return;
                usedBoost = true;
                c.DamageMult *= 1.6f;
                Vfx.Skin(c.Bullet, Kind.Lemon, Color.white, 0.8f, 360f, 0f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true);
            }

            void OnVolley()
            {
                // The boost is spent per volley, not per bullet: any volley that fired at least
                // one boosted bullet costs one charge, and this runs even while dead or mid-spin.
                if (usedBoost)
                {
                    usedBoost = false;
                    boost--;
                }
                // Short-circuiting means the volley counter only advances while alive with no spin
                // pending, so a spin needs seven counted volleys after the previous one resolves.
                if (Dead || resolveAt >= 0f || ++volleys % 7 != 0) return;

                // The roll is seeded from the player's view id and the spin count, so it doesn't
                // depend on how many other random draws happened before. Spins is never reset, so
                // the sequence carries on across rounds.
                int seed = GameApi.ViewId(Data) * 6007 + ++spins * 173;
                double r = Rand.Make(seed).NextDouble();
                // Each Luck synergy raises the jackpot odds a little.
                double pJack = 0.12 + 0.03 * Synergy.Extra(Owner, Theme.Luck);
                // Outcome bands from one roll: with no Luck synergy, jackpot 0.12, cherry 0.30,
                // lemon 0.30, bust 0.28. Each Luck synergy takes 0.03 from bust only, so two give
                // 0.18 jackpot and 0.22 bust; from ten upward bust can no longer happen and lemon
                // starts to shrink.
                pending = r < pJack ? 0 : r < pJack + 0.3 ? 1 : r < pJack + 0.6 ? 2 : 3;
                Vector3 at = Owner.transform.position;
                switch (pending)
                {
                    case 0: SlotFx.Spawn(at, Kind.Seven, Kind.Seven, Kind.Seven); break;
                    case 1: SlotFx.Spawn(at, Kind.Cherry, Kind.Cherry, Kind.Cherry); break;
                    case 2: SlotFx.Spawn(at, Kind.Lemon, Kind.Lemon, Kind.Lemon); break;
                    default: SlotFx.Spawn(at, Kind.Seven, Kind.Cherry, Kind.Lemon); break;
                }
                Sfx.Cue("slot_machine", at, 0.4f, 0.8f);
                // The reels show for 1.4 s before Tick pays out, and while this stays non-negative
                // no new spin can begin.
                resolveAt = Time.time + 1.4f;
            }

            // Coins rain from above, mostly around the enemies; fewer when many bolts are already live.
            void CoinRain(Vector3 from)
            {
                Rect view = GameApi.ViewRect();
                // Seeded from the same spin count as the roll but with other factors, so the coin
                // layout follows the spin rather than a shared random stream.
                System.Random rnd = Rand.Make(GameApi.ViewId(Data) * 7331 + spins * 211);
                List<Player> foes = new List<Player>();
                foreach (Player p in GameApi.Players()) { if (GameApi.IsEnemy(Owner, p)) foes.Add(p); }
                // Integer division. For example, 120 live bolts give 90 − 40 = 50 coins, and from
                // 180 live bolts upward the count stays at 30.
                int count = Mathf.Clamp(90 - Bolt.ActiveCount / 3, 30, 90);
                for (int i = 0; i < count; i++)
                {
                    // About 65% of coins land within ±4.5 units of a random enemy's x; the rest
                    // spread across the view, 1 unit in from each side. With no enemies, all coins
                    // spread.
                    float x = foes.Count > 0 && rnd.NextDouble() < 0.65
                        ? foes[rnd.Next(foes.Count)].transform.position.x + ((float)rnd.NextDouble() - .5f) * 9f
                        : Mathf.Lerp(view.xMin + 1f, view.xMax - 1f, (float)rnd.NextDouble());
                    float y = view.yMax + 1f + (float)rnd.NextDouble() * 14f;
                    Vector2 vel = new Vector2(((float)rnd.NextDouble() - .5f) * 3f, -(8f + (float)rnd.NextDouble() * 10f));
                    Bolt.Spawn(Owner, new Vector3(x, y, 0f), vel, 3f, 4f, Kind.Coin, new Color(1f, 0.9f, 0.4f), 0.9f, 14f, 0.95f, 0.2f, 0f, 0f, true, 0f).OnFinish = p =>
                    {
                        // Uses the unseeded Unity generator, so which coins make a sound and at
                        // what pitch (0.8 to 1.4) can differ between clients.
                        if (UnityEngine.Random.value < 0.25f) Sfx.Cue("coin_rain", p, 0.25f, 0.8f + UnityEngine.Random.value * 0.6f);
                    };
                }
                Sfx.Cue("jackpot", from, 0.5f, 1f, 0.6f);
            }

            protected override void Tick()
            {
                if (resolveAt < 0f || Time.time < resolveAt) return;
                // Cleared before the death check, so dying while the reels turn forfeits this
                // payout instead of keeping it pending, and the next spin can start.
                resolveAt = -1f;
                if (Dead) return;
                // Only the owner's client issues the heal; the sounds and visuals below play on
                // every client that runs this.
                bool mine = GameApi.IsOwner(Data);
                Vector3 at = Owner.transform.position, over = at + Vector3.up * 1.6f;
                switch (pending)
                {
                    case 0:
                        CoinRain(at);
                        Sfx.Cue("jackpot", at, 0.6f, 1f);
                        Vfx.Ring(at, new Color(1f, 0.9f, 0.4f, 0.9f), 6f, 0.5f);
                        Fx.Pop(over, "JACKPOT!", new Color(1f, 0.9f, 0.4f));
                        break;
                    case 1:
                        if (mine) GameApi.HealPct(Owner, 20f);
                        Sfx.Cue("slot_machine", at, 0.5f, 1f);
                        Vfx.Burst(at, Kind.Cherry, Color.white, 6, 4f, 0.8f, 0.8f, -3f);
                        Fx.Pop(over, "+20", new Color(1f, 0.4f, 0.5f));
                        break;
                    case 2:
                        boost = 3;
                        Vfx.Burst(at, Kind.Lemon, Color.white, 6, 4f, 0.8f, 0.8f, -3f);
                        Fx.Pop(over, "HOT STREAK", new Color(1f, 0.92f, 0.3f));
                        break;
                    default:
                        Fx.Pop(over, "bzzt", Color.gray);
                        break;
                }
            }
        }

        /// <summary>
        /// Every 8 s of active battle, strikes the nearest enemy with up to three bolts of
        /// lightning.
        /// </summary>
        public sealed class LightningRodEffect : MayhemEffect
        {
            const float Interval = 8f;
            float timer;
            protected override void OnRoundReset() { timer = 0f; }

            protected override void Tick()
            {
                if (Dead || !BattleActive) return;
                timer += Time.deltaTime;
                if (timer < Interval) return;
                // The timer resets before the owner check, so every client keeps the same 8 s
                // cadence even though only the owner launches strikes. A missing target still
                // costs the full interval.
                timer = 0f;
                if (!GameApi.IsOwner(Data)) return;

                Player target = GameApi.NearestEnemy(Owner, Owner.transform.position);
                if (target == null) return;
                int n = Mathf.Min(Stacks, 3);
                // Offsets come from integer division: i = 0 → 0, i = 1 → −2.6, i = 2 → +2.6,
                // giving a centre strike with one on each side. Stacks above 3 add nothing.
                for (int i = 0; i < n; i++)
                    StrikeFx.Launch(Owner, target, StrikeFx.Mode.Lightning, (i % 2 == 0 ? 1 : -1) * 2.6f * ((i + 1) / 2), 0);
            }
        }

        /// <summary>
        /// Every fourth volley fires a fan of bees that poison whatever player they hit.
        /// </summary>
        public sealed class BeeSwarmEffect : MayhemEffect
        {
            int volleys;
            protected override void Begin() { Pipeline.AfterVolley += OnVolley; }
            protected override void End() { if (Pipeline != null) Pipeline.AfterVolley -= OnVolley; }
            protected override void OnRoundReset() { volleys = 0; }

            void OnVolley()
            {
                // Every 4th volley releases a fan of bees that poison whoever they sting.
                if (Dead || ++volleys % 4 != 0) return;
                // Resetting after each release keeps the counter small; the modulo alone would
                // give the same cadence.
                volleys = 0;
                Vector2 dir = Pipeline.Aim;
                // Stacks and Swarm synergies are each capped at 3, so the count runs from 6 (one
                // stack, no synergy) to 13.
                int count = 4 + 2 * Mathf.Min(Stacks, 3) + Mathf.Min(Synergy.Extra(Owner, Theme.Swarm), 3);
                Vector3 origin = Pipeline.Muzzle;
                for (int i = 0; i < count; i++)
                {
                    // Bees are 0.3 rad apart and centred on the aim: 6 bees span −0.75 to +0.75
                    // rad. The next line rotates the aim by that angle.
                    float off = (i - (count - 1) / 2f) * 0.3f;
                    float co = Mathf.Cos(off), si = Mathf.Sin(off);
                    Vector2 d = new Vector2(dir.x * co - dir.y * si, dir.x * si + dir.y * co);
                    Bolt b = Bolt.Spawn(Owner, origin, d * 10f, 4f * Synergy.Mult(Owner, Theme.Swarm), 7f, Kind.Bee, Color.white, 1f, 0f, 0.9f, -1f, 0f, 0f, true, 4f);
                    b.MakeReflectable();
                    // Copied into locals so the hit handler uses the owner and poison values from
                    // when the bee was spawned.
                    Player me = Owner;
                    float poison = 6f * Synergy.Mult(Owner, Theme.Swarm);
                    b.OnHitPlayer = victim => PoisonDot.Apply(me, victim, poison, 3f);
                }
                Fx.Pop(origin + Vector3.up, "BZZZ", new Color(1f, 0.9f, 0.3f));
            }
        }
    }

    namespace Cards
    {
        // ===================== cards =====================

        public sealed class HatsuneMikuCard : MayhemCard
        {
            protected override string Id { get { return "hatsune_miku"; } }
            protected override string Title { get { return "Hatsune Miku"; } }
            protected override string Desc { get { return "Every 12 seconds Miku gives a 5 second concert: musical notes fly at your enemy and you run faster."; } }
            protected override Tier Level { get { return Tier.Wild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }
            protected override CardInfoStat[] StatList
            {
                get { return new[] { Stat(true, "Notes per concert", "22"), Stat(true, "Damage per note", "4%"), Stat(true, "Speed during concert", "+25%") }; }
            }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("hatsune_miku", player.transform.position);
                MayhemEffect.Apply<MmMikuEffect>(player, gun, gunAmmo, data, block);
            }
        }
    }
}
