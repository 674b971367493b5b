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

        public sealed class CowEffect : MayhemEffect
        {
            const float Interval = 14f;
            float timer;
            /// <summary>
            /// Each stack past the first adds 0.35, so one stack drops a cow every 14 s, two every
            /// ≈10.4 s and three every ≈8.2 s.
            /// </summary>
            protected override float Rate { get { return 1f + (Stacks - 1) * 0.35f; } }
            protected override void OnRoundReset() { timer = 0f; }

            protected override void Tick()
            {
                if (Dead || !BattleActive) return;
                timer += Time.deltaTime;
                if (timer < Interval / Rate) return;
                timer = 0f;
                if (!GameApi.IsOwner(Data)) return;

                Player target = GameApi.NearestEnemy(Owner, Owner.transform.position);
                if (target != null) StrikeFx.Launch(Owner, target, StrikeFx.Mode.Cow, 0f, 0);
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

        public sealed class SnowballEffect : MayhemEffect
        {
            protected override void Begin() { Pipeline.Modify += Mod; }
            protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }

            void Mod(ShotContext c)
            {
                GameObject art = Vfx.Skin(c.Bullet, Kind.Snowball, Color.white, 0.55f, 200f, 0f, Kind.Puff, new Color(0.9f, 0.95f, 1f, 0.5f), 0.5f, Kind.Star, null, 4, false, true);
                // The second argument is 1.2 + 2.4 × Scale, so 3.6 at Scale 1. A missing skin
                // passes a null transform.
                c.Bullet.AddComponent<SnowballBullet>().Init(art != null ? art.transform : null, 1.2f + 2.4f * Scale);
            }
        }

        // Some volleys are lucky: every bullet in them hits harder. Luck synergies raise the odds.
        public sealed class CloverEffect : MayhemEffect
        {
            int volleys;
            bool crit;
            static readonly Color Gold = new Color(1f, 0.9f, 0.4f, 0.8f);
            protected override void Begin() { Pipeline.Modify += Mod; }
            protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }

            void Mod(ShotContext c)
            {
                // Luck is rolled once, on the first bullet of a volley, and the result applies to
                // every bullet in that volley.
                if (c.FirstInVolley)
                {
                    // The volley counter is never reset, so the seeds keep advancing across
                    // rounds.
                    System.Random r = Rand.Make(GameApi.ViewId(Data) * 997 + ++volleys * 131);
                    // For example, Scale 1 with two Luck synergies gives 0.18 + 0.06 = 0.24. The
                    // 0.45 cap is reached at Scale 2.5 even with no Luck.
                    crit = r.NextDouble() < Mathf.Min(0.18f * Scale + 0.03f * Synergy.Extra(Owner, Theme.Luck), 0.45f);
                    if (crit)
                    {
                        Vfx.Burst(Pipeline.GunPosition, Kind.Clover, Color.white, 4, 6f, 0.6f, 0.7f, 2f);
                        Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "LUCKY!", new Color(0.4f, 1f, 0.5f));
                        Sfx.Cue("four_leaf_clover", Owner.transform.position, 0.5f, 1f);
                    }
                }
                if (!crit) return;
                c.DamageMult *= 2.5f;
                Vfx.Skin(c.Bullet, Kind.Clover, Color.white, 1.1f, 360f, 0f, Kind.Star, Gold, 0.4f, Kind.Star, null, 4, true, true);
            }
        }

        /// <summary>
        /// A block sets off a 1.2 s flamethrower burst along the current aim.
        /// </summary>
        public sealed class LighterEffect : MayhemEffect
        {
            const float Duration = 1.2f, Interval = 0.07f;
            System.Action<BlockTrigger.BlockTriggerType> handler;
            bool active;
            float until, next;
            protected override void Begin()
            {
                // The delegate is kept so End can remove the same instance. The trigger type is
                // ignored, so every kind of block fires the lighter.
                handler = t => Flick();
                Block.BlockAction += handler;
            }
            protected override void End()
            {
                if (Block != null && handler != null) Block.BlockAction -= handler;
            }
            protected override void OnRoundReset() { active = false; }

            void Flick()
            {
                // Blocking again during a burst neither restarts it nor extends it; the 1.2 s
                // window runs out first.
                if (Dead || active) return;
                active = true;
                until = Time.time + Duration;
                // Zero lets the first flame go out on the next Tick instead of waiting one
                // interval.
                next = 0f;
                Vector3 at = Owner.transform.position + Vector3.up * 1.5f;
                Vfx.Spawn(at, Kind.Lighter, Color.white, 1.6f, 320).AddComponent<Particle>().Init(new Vector2(0f, 1.5f), 0f, 0.7f, 0.5f, 0f);
                Fx.Pop(at + Vector3.up * 0.8f, "*click*", new Color(1f, 0.7f, 0.25f));
                Sfx.Cue("lighter", Owner.transform.position);
            }

            protected override void Tick()
            {
                if (!active) return;
                if (Dead || Time.time >= until) { active = false; return; }
                if (Time.time < next) return;
                next = Time.time + Interval;
                Vector2 dir = Data.aimDirection;
                // A near-zero aim (length under 0.1) falls back to the right before normalising,
                // so flames never spawn with zero velocity.
                if (dir.sqrMagnitude < 0.01f) dir = Vector2.right;
                dir.Normalize();
                // The spread and flame size come from the unseeded Unity generator, so individual
                // flames can differ between clients.
                float ang = UnityEngine.Random.Range(-14f, 14f) * Mathf.Deg2Rad;
                float co = Mathf.Cos(ang), si = Mathf.Sin(ang);
                Vector2 d = new Vector2(dir.x * co - dir.y * si, dir.x * si + dir.y * co);
                float size = 1f + UnityEngine.Random.value * 0.6f;
                // Damage is 2.5 × min(Scale, 1.8) × Fire multiplier × 1.3 with campfire. For
                // example, Scale 1 with campfire and a multiplier of 1 gives 3.25. At most about
                // 17 flames come out per 1.2 s burst, with one per Tick at most.
                Bolt.Spawn(Owner, Pipeline.GunPosition, d * 11f, 2.5f * Mathf.Min(Scale, 1.8f) * Synergy.Mult(Owner, Theme.Fire) * (Synergy.Has(Owner, "campfire") ? 1.3f : 1f), 0.55f, Kind.Flame, Color.white, size, 0f, 0.9f, 0.1f, 0f, 90f, true);
            }
        }
    }

    namespace Cards
    {
        // ===================== cards =====================

        public sealed class SneezingFitCard : MayhemCard
        {
            protected override string Id { get { return "sneezing_fit"; } }
            protected override string Title { get { return "Sneezing Fit"; } }
            protected override string Desc { get { return "Every 6 seconds your next shot is an unplanned shotgun."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }
            protected override CardInfoStat[] StatList { get { return new[] { Stat(true, "Bullets every 6s", "+5"), Stat(false, "Spread", "+15%") }; } }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("sneezing_fit", player.transform.position);
                MayhemEffect.Apply<SneezeEffect>(player, gun, gunAmmo, data, block);
            }
        }

        public sealed class BananaPeelCard : MayhemCard
        {
            protected override string Id { get { return "banana_peel"; } }
            protected override string Title { get { return "Banana Peel"; } }
            protected override string Desc { get { return "Blocking makes you dangerously fast and slippery."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }
            protected override CardInfoStat[] StatList
            {
                get
                {
                    return new[] { Stat(true, "Speed for 2.5s after block", "+60%"),
                                   Stat(false, "Jump after block", "-10%"),
                                   Stat(false, "Block cooldown", "+0.2s") };
                }
            }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
            {
                block.cdAdd = 0.2f;
            }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("banana_peel", player.transform.position);
                MayhemEffect.Apply<BananaPeelEffect>(player, gun, gunAmmo, data, block);
            }
        }

        public sealed class CannonballPotatoCard : MayhemCard
        {
            protected override string Id { get { return "cannonball_potato"; } }
            protected override string Title { get { return "Cannonball Potato"; } }
            protected override string Desc { get { return "Heavy, slow, and extremely offended. Fires real cannonballs."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.NatureBrown; } }
            protected override CardInfoStat[] StatList
            {
                get
                {
                    return new[] { Stat(true, "Damage", "+117%"),
                                   Stat(false, "Bullet speed", "-18%"),
                                   Stat(false, "Reload time", "+0.2s") };
                }
            }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
            {
                // Multipliers behind the stat list: 2.17 is +117% damage, and 0.825 is a 17.5%
                // speed cut shown as −18%.
                gun.damage = 2.17f;
                gun.projectileSpeed = 0.825f;
                gun.reloadTimeAdd = 0.21f;
            }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("cannonball_potato", player.transform.position);
                MayhemEffect.Apply<CannonballEffect>(player, gun, gunAmmo, data, block);
            }
        }

        public sealed class RunningStartCard : MayhemCard
        {
            protected override string Id { get { return "running_start"; } }
            protected override string Title { get { return "Running Start"; } }
            protected override string Desc { get { return "The faster you run, the harder you hit."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }
            protected override CardInfoStat[] StatList { get { return new[] { Stat(true, "Damage at full sprint", "+65%") }; } }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("running_start", player.transform.position);
                MayhemEffect.Apply<RunningStartEffect>(player, gun, gunAmmo, data, block);
            }
        }

        public sealed class CoinFlipCard : MayhemCard
        {
            protected override string Id { get { return "coin_flip"; } }
            protected override string Title { get { return "Coin Flip"; } }
            protected override string Desc { get { return "Every magazine is a gamble. Heads wins big, tails barely sulks."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.TechWhite; } }
            protected override CardInfoStat[] StatList
            {
                get { return new[] { Stat(true, "Damage on heads", "+65%"), Stat(false, "Damage on tails", "-10%") }; }
            }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("coin_flip", player.transform.position);
                MayhemEffect.Apply<CoinFlipEffect>(player, gun, gunAmmo, data, block);
            }
        }

        public sealed class PanicButtonCard : MayhemCard
        {
            protected override string Id { get { return "panic_button"; } }
            protected override string Title { get { return "Panic Button"; } }
            protected override string Desc { get { return "Below 35% health, once per round: block refreshed and you run at double speed."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.MagicPink; } }
            protected override CardInfoStat[] StatList { get { return new[] { Stat(true, "Speed for 2.5s below 35% HP", "+100%") }; } }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
            {
                // Health multiplier 0.9, which is 10% less maximum health.
                statModifiers.health = 0.9f;
            }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("panic_button", player.transform.position);
                MayhemEffect.Apply<PanicButtonEffect>(player, gun, gunAmmo, data, block);
            }
        }

        public sealed class WobblyRoundsCard : MayhemCard
        {
            protected override string Id { get { return "wobbly_rounds"; } }
            protected override string Title { get { return "Wobbly Rounds"; } }
            protected override string Desc { get { return "Bullets that cannot walk in a straight line. Works with the normal Homing card."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }
            protected override CardInfoStat[] StatList
            {
                get { return new[] { Stat(true, "Damage", "+39%"), Stat(true, "Bullet speed", "+13%") }; }
            }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
            {
                // 1.39 and 1.13 are the +39% damage and +13% bullet speed in the stat list.
                gun.damage = 1.39f;
                gun.projectileSpeed = 1.13f;
            }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("wobbly_rounds", player.transform.position);
                MayhemEffect.Apply<WobblyEffect>(player, gun, gunAmmo, data, block);
            }
        }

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

        public sealed class PunchCardCard : MayhemCard
        {
            protected override string Id { get { return "punch_card"; } }
            protected override string Title { get { return "Punch Card"; } }
            protected override string Desc { get { return "Every 3rd shot is on the house."; } }
            protected override Tier Level { get { return Tier.Mild; } }
            protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }
            protected override CardInfoStat[] StatList { get { return new[] { Stat(true, "Free shot every 3 shots", "+1") }; } }

            public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
            {
                Sfx.Cue("punch_card", player.transform.position);
                MayhemEffect.Apply<PunchCardEffect>(player, gun, gunAmmo, data, block);
            }
        }
    }
}
