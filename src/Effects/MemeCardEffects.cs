/*
 * Card effects that change battle play and visuals through the hooks of the shared MayhemEffect
 * base class. Most of them subscribe to Pipeline.Modify (once per bullet), Pipeline.AfterVolley
 * (once per volley) or Block.BlockAction in Begin, remove that subscription in End, and do
 * per-frame work in Tick. Effects that raise shared gun or stat values keep the exact amount they
 * added and take it back in a revert method guarded by a flag, which End and OnRoundReset both
 * call, so a second revert does nothing. Random outcomes are seeded from the owner's view id
 * combined with a per-effect counter. CritterActor and BulletWobble are MonoBehaviours that run
 * their own Update: one is a helper that moves and shoots by itself, the other is added to bullets
 * by WobblyEffect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>meteor barrages rain down around the owner during battle, more often with more stacks</summary>
    public sealed class SkyFallingEffect : MayhemEffect
    {
        /// <summary>
        /// Base seconds between barrages, divided by Rate: with one stack a barrage comes every 8s,
        /// with three stacks (Rate 1.7) about every 4.7s.
        /// </summary>
        const float Interval = 8f;
        float timer;
        int wave;

        /// <summary>
        /// Grows by 0.35 for each stack after the first, so one stack gives exactly 1.
        /// </summary>
        protected override float Rate => 1f + 0.35f * (Stacks - 1);

        protected override void OnRoundReset() => timer = 0f;

        protected override void Tick()
        {
            // The timer only runs while the owner is alive in an active battle.
            if (Dead || !BattleActive) return;
            timer += Time.deltaTime;
            if (timer < Interval / Rate) return;
            // Set back to zero rather than reduced by the interval, so any overshoot is dropped;
            // this happens before the ownership check, so every instance restarts its countdown.
            timer = 0f;
            if (!GameApi.IsOwner(Data)) return;
            // One stack gives 7 meteors and each extra stack adds 2: four stacks give 13, and five
            // or more hit the cap of 14.
            int n = Mathf.Min(7 + 2 * (Stacks - 1), 14);
            // The wave counter is incremented before use, so each barrage in the same Fight gets a
            // different seed.
            MeteorFx.Launch(Owner, n, GameApi.ViewId(Data) * 3571 + ++wave * 1229 + Fight * 31);
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "INCOMING!", new Color(1f, 0.5f, 0.2f));
        }
    }

    /// <summary>"Look at me!" — summons one helper per stack (up to four) when the battle starts, or on
    /// the first volley if none are out yet. They are dismissed when the battle or round ends.</summary>
    public sealed class MeeseeksEffect : MayhemEffect
    {
        /// <summary>
        /// Keeps the spawned helpers so that Clear can dismiss them later.
        /// </summary>
        readonly List<MeeseeksActor> actors = new List<MeeseeksActor>();
        /// <summary>
        /// Stops OnVolley from summoning a second time; it is set back to false at battle end and
        /// round reset.
        /// </summary>
        bool summoned;

        protected override void Begin()
        {
            Pipeline.AfterVolley += OnVolley;
        }

        protected override void End()
        {
            // Dismisses the helpers before unsubscribing; Pipeline may already be null at this
            // point, hence the check.
            Clear();
            if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
        }

        protected override void OnBattleStart() => Summon();
        protected override void OnBattleEnd() { Clear(); summoned = false; }
        protected override void OnRoundReset() { Clear(); summoned = false; }

        void OnVolley()
        {
            // Backup path: if no summon has happened since the last reset, the first volley brings
            // the helpers out.
            if (!summoned && !Dead) Summon();
        }

        void Summon()
        {
            // Clearing first means a repeated summon never leaves earlier helpers alive.
            Clear();
            // Returns before summoned is set, so a later volley can still summon once the owner is
            // alive again.
            if (Dead) return;
            summoned = true;
            // One helper per stack, capped at four; the loop index is passed to Create.
            int n = Mathf.Min(Stacks, 4);
            for (int i = 0; i < n; i++) actors.Add(MeeseeksActor.Create(Owner, Data, i));
        }

        void Clear()
        {
            // Destroyed Unity objects compare equal to null, so those are skipped; false dismisses
            // without the smoke burst.
            foreach (var m in actors) if (m != null) m.Dismiss(false);
            actors.Clear();
        }
    }

    /// <summary>a small helper that hovers beside the nearest enemy and fires colored shots at it
    /// until its lifetime runs out or its owner dies</summary>
    public sealed class CritterActor : MonoBehaviour
    {
        const float Lifetime = 10f;

        /// <summary>
        /// Indexed by the clamped type 0 to 3; the same index selects the shot pattern in Shoot.
        /// </summary>
        static readonly Color[] Tints = {
            new Color(1f, 0.55f, 0.25f),   // orange: flames
            new Color(0.45f, 0.7f, 1f),    // blue: orbs
            new Color(1f, 0.9f, 0.3f),     // yellow: bolts
            new Color(0.5f, 0.9f, 0.45f),  // green: spread
        };
        /// <summary>
        /// Seconds between shots for each type, in the same order as Tints.
        /// </summary>
        static readonly float[] Intervals = { 0.7f, 1.1f, 0.55f, 1.2f };

        Player owner;
        CharacterData ownerData;
        int type;
        Player target;
        System.Random rng;
        float age;
        float retarget;
        float fire;
        float bob;
        bool gone;

        public static CritterActor Create(Player owner, CharacterData data, Vector3 pos, int type)
        {
            // Clamping keeps every later Tints[type] and Intervals[type] lookup in range.
            type = Mathf.Clamp(type, 0, 3);
            Vector3 start = pos + Vector3.up * 0.8f;
            var go = Visuals.Vfx.Spawn(start, Visuals.Kind.Critter, Tints[type], 1.5f, 258);
            var a = go.AddComponent<CritterActor>();
            a.owner = owner;
            a.ownerData = data;
            a.type = type;
            // The seed depends only on the view id and type, so two helpers of the same type and
            // owner get the same random sequence.
            a.rng = Rand.Make(GameApi.ViewId(data) * 701 + type * 53 + 3);
            // The first shot comes 0.5s after spawn, or as soon as a target appears if that is
            // later.
            a.fire = 0.5f;
            Visuals.Vfx.Burst(start, Visuals.Kind.Star, Color.white, 8, 8f, 0.5f, 0.7f, 0f);
            Visuals.Vfx.Burst(start, Visuals.Kind.Puff, Tints[type], 6, 4f, 0.5f, 1.2f, 0f);
            Visuals.Vfx.Ring(start, Tints[type], 4f, 0.4f);
            Fx.Pop(start + Vector3.up * 1.2f, "GO!", Tints[type]);
            return a;
        }

        void Update()
        {
            // Destroy is deferred to the end of the frame, so this flag stops further steps once
            // Dismiss has run.
            if (gone) return;
            // Any exception is reported and removes the helper, so a failing helper does not throw
            // again every frame.
            try { Step(); }
            catch (Exception e) { Guard.Report("critter", e); Dismiss(false); }
        }

        void Step()
        {
            // A missing owner removes the helper silently; running out of lifetime or an owner
            // death below does it with the smoke puff.
            if (owner == null || ownerData == null) { Dismiss(false); return; }
            float dt = Time.deltaTime;
            age += dt;
            if (age >= Lifetime || ownerData.dead) { Dismiss(true); return; }

            retarget -= dt;
            if (retarget <= 0f)
            {
                // The nearest enemy is looked up every 0.3s rather than every frame.
                retarget = 0.3f;
                target = GameApi.NearestEnemy(owner, transform.position);
            }

            Vector3 from = transform.position;
            Vector3 goal;
            if (target != null)
            {
                // The helper stays on whichever horizontal side of the target it is already on, 5
                // units out and 1 up; an equal x picks the right side.
                float side = from.x >= target.transform.position.x ? 1f : -1f;
                goal = target.transform.position + new Vector3(side * 5f, 1f, 0f);
            }
            else
            {
                // With no target, it drifts back to hover up and to the left of its owner.
                goal = owner.transform.position + new Vector3(-1.8f, 1f, 0f);
            }
            bob += dt * 7f;
            // A sine wave at 7 rad/s adds a vertical bob of ±0.3 units.
            goal.y += Mathf.Sin(bob) * 0.3f;
            // Moves a fraction 1 − e^(−3·dt) of the remaining distance, which gives the same
            // motion at any frame rate; at 60 fps that is about 4.9% per frame and about 95% over
            // one second.
            transform.position = Vector3.Lerp(from, goal, 1f - Mathf.Exp(-3f * dt));

            // The countdown keeps running without a target, so a helper that has waited fires as
            // soon as it gets one; shots start from this frame's pre-move position.
            fire -= dt;
            if (target != null && fire <= 0f)
            {
                fire = Intervals[type];
                Shoot(from);
            }
        }

        void Shoot(Vector3 pos)
        {
            // The conversion to Vector2 drops z; a target closer than 0.1 units gets no shot,
            // which avoids normalizing a near-zero vector.
            Vector2 d = target.transform.position - pos;
            if (d.sqrMagnitude < 0.01f) return;
            d.Normalize();
            var tint = Tints[type];
            switch (type)
            {
                // orange: flamethrower puffs
                case 0: Bolt.Spawn(owner, pos, d * 15f, 5f, 1.6f, Visuals.Kind.Flame, Color.white, 1f, 0f, 0.9f, -1f, 0f, 90f, true, 0f); break;
                // blue: a slow big orb
                case 1: Bolt.Spawn(owner, pos, d * 11f, 8f, 2.2f, Visuals.Kind.Dot, tint, 1.5f, 0f, 1f, -1f, 0f, 0f, false, 0f); break;
                // yellow: fast bolts
                case 2: Bolt.Spawn(owner, pos, d * 30f, 6f, 1.2f, Visuals.Kind.Bolt, tint, 1.1f, 0f, 0.9f, -1f, 0f, 0f, true, 0f); break;
                // green: a three-wide fan of drops
                default:
                    // The loop fires three drops at −12°, 0° and +12° from the aim, each with up
                    // to ±0.025 rad of random jitter, by rotating d with the standard 2D rotation
                    // formulas.
                    for (int k = -1; k <= 1; k++)
                    {
                        float a = k * 12f * Mathf.Deg2Rad + ((float)rng.NextDouble() - 0.5f) * 0.05f;
                        float ca = Mathf.Cos(a), sa = Mathf.Sin(a);
                        var dir = new Vector2(d.x * ca - d.y * sa, d.x * sa + d.y * ca);
                        Bolt.Spawn(owner, pos, dir * 14f, 3f, 1.6f, Visuals.Kind.Drop, tint, 0.7f, 0f, 0.8f, -1f, 0f, 90f, true, 0f);
                    }
                    break;
            }
            // The small muzzle burst plays for every shot type.
            Visuals.Vfx.Burst(pos, Visuals.Kind.Dot, tint, 2, 3f, 0.2f, 0.3f, 0f);
        }

        /// <summary>
        /// removes the helper, with a puff of smoke and stars when poof is set
        /// </summary>
        public void Dismiss(bool poof)
        {
            // Repeated calls, from the exception path or from an owner clearing its helpers,
            // return here.
            if (gone) return;
            gone = true;
            if (poof)
            {
                var p = transform.position;
                Visuals.Vfx.Burst(p, Visuals.Kind.Puff, Tints[type], 8, 4f, 0.5f, 1.2f, 0f);
                Visuals.Vfx.Burst(p, Visuals.Kind.Star, Color.white, 4, 6f, 0.4f, 0.6f, 0f);
            }
            Destroy(gameObject);
        }
    }

    /// <summary>sneezing fit. every 7s in battle the gun charges up; the next volley is a wide spray
    /// of extra, weaker drops</summary>
    public sealed class SneezeEffect : MayhemEffect
    {
        /// <summary>
        /// Seconds of battle time needed to charge the next sneeze.
        /// </summary>
        const float Interval = 7f;
        const float SpreadAdd = 0.15f;
        /// <summary>
        /// The whole sneeze volley deals this multiple of one normal projectile's damage, split
        /// evenly across all the drops.
        /// </summary>
        const float TotalDamage = 1.5f;
        static readonly Color Green = new Color(0.55f, 1f, 0.4f);

        float timer;
        bool armed;
        bool sneezed;
        /// <summary>
        /// The added projectile count and the damage factor are kept so Disarm undoes exactly what
        /// Arm applied.
        /// </summary>
        int extra;
        float dmgMult = 1f;
        Visuals.ChargeAura aura;

        protected override void Begin()
        {
            // A volley fired while armed is modified first (it sneezes), and AfterVolley then
            // disarms only after a volley that sneezed, so the charge covers exactly one volley.
            Pipeline.AfterVolley += OnVolley;
            Pipeline.Modify += Mod;
            aura = Visuals.ChargeAura.Create(Owner, Green);
        }

        protected override void End()
        {
            Disarm();
            if (aura != null) UnityEngine.Object.Destroy(aura.gameObject);
            if (Pipeline == null) return;
            Pipeline.AfterVolley -= OnVolley;
            Pipeline.Modify -= Mod;
        }

        protected override void OnRoundReset()
        {
            Disarm();
            timer = 0f;
        }

        protected override void StacksChanged()
        {
            // When stacks change mid-charge, re-arming recomputes extra and dmgMult for the new
            // count while removing the old amounts first.
            if (!armed) return;
            Disarm();
            Arm();
        }

        protected override void Tick()
        {
            // The aura shows 0 while dead, full while armed, and otherwise the charge fraction,
            // for example 3.5s of 7s gives 0.5.
            if (aura != null) aura.Level = Dead ? 0f : armed ? 1f : Mathf.Clamp01(timer / Interval);
            // The timer stops while armed, so Arm cannot run twice without a Disarm in between.
            if (armed || Dead || !BattleActive) return;
            timer += Time.deltaTime;
            if (timer >= Interval) Arm();
        }

        void Arm()
        {
            armed = true;
            // One stack adds 4 projectiles and sets dmgMult to 1.5/5 = 0.3; with one base
            // projectile the volley is 5 drops at 0.3 each, 1.5× in total. Two stacks add 6 drops
            // at about 0.214 each.
            extra = 2 + 2 * Stacks;
            dmgMult = TotalDamage / (1 + extra);
            Gun.numberOfProjectiles += extra;
            Gun.spread += SpreadAdd;
            Gun.damage *= dmgMult;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "*sniff*", Color.white);
            Visuals.Sfx.Cue("sneezing_fit", Owner.transform.position);
        }

        void Disarm()
        {
            if (!armed) return;
            armed = false;
            timer = 0f;
            // The count never falls below one projectile and spread never below zero; dividing by
            // dmgMult reverses the earlier multiplication.
            Gun.numberOfProjectiles = Mathf.Max(1, Gun.numberOfProjectiles - extra);
            Gun.spread = Mathf.Max(0f, Gun.spread - SpreadAdd);
            Gun.damage /= dmgMult;
        }

        // A volley announced in the frame the charge arms was fired before it, so it does not
        // spend the charge; only a volley that sneezed disarms.
        void OnVolley()
        {
            // sneezed is set only by Mod while armed.
            if (!sneezed) return;
            sneezed = false;
            Disarm();
        }

        void Mod(ShotContext c)
        {
            if (!armed) return;
            // Every bullet of the armed volley gets the green drop skin, but the burst and text
            // below play only once, on the first bullet.
            sneezed = true;
            Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Drop, Green, 0.55f, 0f, 90f,
                Visuals.Kind.Dot, null, 0.4f, Visuals.Kind.Star, null, 4, true, false);
            if (!c.FirstInVolley) return;
            Visuals.Vfx.Burst(Pipeline.GunPosition, Visuals.Kind.Drop, Green, 10, 7f, 0.5f, 0.5f, 8f);
            Fx.Pop(Pipeline.GunPosition + Vector3.up, "ACHOO!", Green);
        }
    }

    /// <summary>banana peel. blocking gives a burst of speed for 2s at the cost of some jump</summary>
    public sealed class BananaPeelEffect : MayhemEffect
    {
        const float Duration = 2f;
        const float SpeedBonus = 0.45f;
        const float JumpPenalty = 0.15f;

        Action<BlockTrigger.BlockTriggerType> handler;
        bool active;
        float end;
        float dSpeed;
        float dJump;

        protected override void Begin()
        {
            // The lambda ignores the block type; it is kept in a field so that the same delegate
            // can be removed in End.
            handler = _ => Trigger();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            Revert();
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset() => Revert();

        void Trigger()
        {
            if (Dead) return;
            // Each block pushes the end time to 2s from now and replays the peel burst even while
            // the boost is already active.
            end = Time.time + Duration;
            Vector3 c = Owner.transform.position + Vector3.down * 0.8f;
            Visuals.Vfx.Burst(c, Visuals.Kind.Peel, new Color(1f, 0.95f, 0.5f), 3, 3f, Duration * 0.45f, 0.9f, 10f);
            Visuals.Vfx.Burst(c, Visuals.Kind.Puff, new Color(1f, 1f, 0.8f, 0.7f), 5, 3f, 0.4f, 0.6f, 0f);
            // The stat change is applied only once, so repeated blocks lengthen the boost without
            // stacking it.
            if (active) return;
            active = true;
            // At Scale 1 with a synergy multiplier of 1 this is +0.45 speed; Scale is capped at 2,
            // which gives at most 0.9 times the synergy multiplier. It is stored so Revert removes
            // the same amount.
            dSpeed = SpeedBonus * Mathf.Min(Scale, 2f) * Synergy.Mult(Owner, Theme.Mobility);
            dJump = JumpPenalty;
            Data.stats.movementSpeed += dSpeed;
            Data.stats.jump -= dJump;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "WHOA", new Color(1f, 0.9f, 0.3f));
            Visuals.Sfx.Cue("banana_peel", Owner.transform.position);
        }

        void Revert()
        {
            if (!active) return;
            active = false;
            Data.stats.movementSpeed -= dSpeed;
            Data.stats.jump += dJump;
        }

        protected override void Tick()
        {
            // Expiry is checked every frame against the latest end time.
            if (active && Time.time >= end) Revert();
        }
    }

    /// <summary>cannonball. rounds look like cannonballs trailing smoke, with a muzzle blast on each
    /// volley</summary>
    public sealed class CannonballEffect : MayhemEffect
    {
        protected override void Begin()
        {
            Pipeline.Modify += Mod;
        }

        protected override void End()
        {
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        void Mod(ShotContext c)
        {
            var smoke = new Color(0.78f, 0.78f, 0.82f, 0.6f);
            Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Cannonball, Color.white, 0.95f, 160f, 0f,
                Visuals.Kind.Puff, smoke, 0.8f, Visuals.Kind.Puff, new Color(0.9f, 0.9f, 0.95f, 0.85f), 7, false, true);
            // Every bullet gets the cannonball skin; the muzzle smoke, sparks and ring play once
            // per volley.
            if (!c.FirstInVolley) return;
            Visuals.Vfx.Burst(Pipeline.GunPosition, Visuals.Kind.Puff, new Color(0.85f, 0.85f, 0.9f, 0.8f),
                8, 4f, 0.6f, 1.2f, 0f);
            Visuals.Vfx.Burst(Pipeline.GunPosition, Visuals.Kind.Star, new Color(1f, 0.75f, 0.25f),
                4, 8f, 0.3f, 0.6f, 0f);
            Visuals.Vfx.Ring(Pipeline.GunPosition, new Color(1f, 0.85f, 0.5f, 0.9f), 2.5f, 0.25f);
        }
    }

    /// <summary>running start. shots deal up to +40% damage, scaled by how fast the owner is moving</summary>
    public sealed class RunningStartEffect : MayhemEffect
    {
        const float RefSpeed = 14f;
        const float MaxBonus = 0.4f;

        float lastX;
        float speed;
        float dust;

        protected override void Begin()
        {
            lastX = Owner.transform.position.x;
            Pipeline.Modify += Mod;
        }

        protected override void End()
        {
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        protected override void OnRoundReset()
        {
            speed = 0f;
            // Reset to the current x so the position jump at round start is not read as movement.
            lastX = Owner.transform.position.x;
        }

        protected override void Tick()
        {
            float x = Owner.transform.position.x;
            // Horizontal speed from this frame's displacement; dt is floored at 1e-4 to avoid
            // dividing by zero, and the result is capped at 21 so a teleport cannot spike it.
            float v = Mathf.Min(Mathf.Abs(x - lastX) / Mathf.Max(Time.deltaTime, 1e-4f), 1.5f * RefSpeed);
            // Eases 25% of the way toward the new reading each frame, so the smoothing depends on
            // frame rate.
            speed = Mathf.Lerp(speed, v, 0.25f);
            lastX = x;
            // Dust appears only above 35% of RefSpeed (4.9 units/s), at most once every 0.12s.
            if (Dead || speed / RefSpeed < 0.35f || Time.time < dust) return;
            dust = Time.time + 0.12f;
            Visuals.Vfx.Burst(Owner.transform.position + Vector3.down * 0.9f, Visuals.Kind.Puff,
                new Color(1f, 0.85f, 0.6f, 0.5f), 1, 2f, 0.4f, 0.7f, 0f);
        }

        void Mod(ShotContext c)
        {
            float flare = Mathf.Clamp01(speed / RefSpeed);
            // At 7 units/s, flare is 0.5, which with Scale 1 and a synergy multiplier of 1 gives
            // 1.2×; at 14 units/s or more it gives 1.4×, and Scale is capped at 1.6.
            c.DamageMult *= 1f + flare * MaxBonus * Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Mobility);
            // The flame skin appears above 20% flare, and grows from 0.5 toward 1.2 as flare
            // rises.
            if (flare > 0.2f)
                Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Flame, new Color(1f, 0.7f, 0.4f), 0.5f + 0.7f * flare,
                    0f, 90f, Visuals.Kind.Dot, null, 0.4f, Visuals.Kind.Star, null, 3, true, false);
        }
    }

    /// <summary>coin flip. each magazine: heads = +40% damage, tails = -20%, shown on the rounds</summary>
    public sealed class CoinFlipEffect : MayhemEffect
    {
        int magazine;
        int lastAmmo;
        bool heads;

        protected override void Begin()
        {
            lastAmmo = GameApi.GetAmmo(Ammo);
            Pipeline.Modify += Mod;
            Flip();
        }

        protected override void End()
        {
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        protected override void OnRoundReset()
        {
            lastAmmo = GameApi.GetAmmo(Ammo);
            Flip();
        }

        protected override void Tick()
        {
            int ammo = GameApi.GetAmmo(Ammo);
            // True within one frame of a punch-card refund, which sets LastRefundFrame.
            bool refund = Time.frameCount - Pipeline.LastRefundFrame <= 1;
            // A new flip happens only when ammo rises to full without a refund, which marks a
            // completed reload; smaller increases keep the current side.
            if (ammo > lastAmmo && ammo >= Ammo.maxAmmo && !refund)
                Flip();
            lastAmmo = ammo;
        }

        void Flip()
        {
            // The magazine counter is incremented before use, so each flip draws from a new seed;
            // heads comes up with probability 0.5.
            var r = Rand.Make(GameApi.ViewId(Data) * 7919 + ++magazine * 104729);
            heads = r.NextDouble() < 0.5;
            // The side is still chosen while dead; only the announcement is skipped.
            if (!Dead)
            {
                Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, heads ? "HEADS!" : "tails",
                    heads ? new Color(1f, 0.85f, 0.2f) : Color.gray);
                Visuals.Sfx.Cue("coin_flip", Owner.transform.position);
            }
        }

        void Mod(ShotContext c)
        {
            // Heads gives 1.4× at Scale 1, up to 1.64× at the Scale cap, times the synergy
            // multiplier; tails is a flat 0.8× that Scale does not change.
            c.DamageMult *= heads ? 1f + 0.4f * Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Luck) : 0.8f;
            var tint = heads ? new Color(1f, 0.92f, 0.5f) : new Color(0.65f, 0.68f, 0.78f);
            Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Coin, tint, 0.9f, 540f, 0f,
                Visuals.Kind.Star, tint, 0.35f, Visuals.Kind.Star, tint, 4, true, true);
        }
    }

    /// <summary>panic button. drop under 30% hp: the block cooldown resets and +1 speed for 2s
    /// (once per stack each round)</summary>
    public sealed class PanicButtonEffect : MayhemEffect
    {
        const float Threshold = 0.3f;
        const float Duration = 2f;
        const float SpeedBonus = 1f;

        int used;
        bool boosted;
        float end;

        protected override void OnRoundReset()
        {
            used = 0;
            Unboost();
        }

        protected override void End() => Unboost();

        protected override void Tick()
        {
            // Expiry is checked before the trigger test, so a boost that ends this frame can start
            // again below.
            if (boosted && Time.time >= end) Unboost();
            // It triggers while alive with health above zero but under 30% of maximum; used caps
            // the triggers in a round at Stacks.
            if (Dead || used >= Stacks || Data.health <= 0f || GameApi.HealthFraction(Data) >= Threshold)
                return;
            ++used;
            // Only the owning instance resets the block cooldown.
            if (GameApi.IsOwner(Data)) GameApi.ResetBlockCooldown(Block);
            // A trigger during an active boost neither stacks the speed nor extends the end time.
            if (!boosted)
            {
                boosted = true;
                // Base 2s plus 0.5s for each unit that Synergy.Extra returns.
                end = Time.time + Duration + 0.5f * Synergy.Extra(Owner, Theme.Guard);
                Data.stats.movementSpeed += SpeedBonus;
            }
            var c = Owner.transform.position;
            Visuals.Vfx.Ring(c, new Color(1f, 0.2f, 0.2f, 0.9f), 5f, 0.5f);
            Visuals.Vfx.Burst(c, Visuals.Kind.Star, new Color(1f, 0.3f, 0.3f), 8, 7f, 0.5f, 0.7f, 0f);
            Fx.Pop(c + Vector3.up * 1.6f, "PANIC!", Color.red);
            Visuals.Sfx.Cue("panic_button", Owner.transform.position);
        }

        void Unboost()
        {
            if (!boosted) return;
            boosted = false;
            Data.stats.movementSpeed -= SpeedBonus;
        }
    }

    /// <summary>wobbly. sideways sine wave, alternating phase per shot</summary>
    public sealed class WobblyEffect : MayhemEffect
    {
        int shots;

        protected override void Begin()
        {
            Pipeline.Modify += Mod;
        }

        protected override void End()
        {
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        void Mod(ShotContext c)
        {
            // The amplitude is 0.6 at one stack and grows 0.1 per stack up to 0.9 at four; the
            // sign flips with each shot, so consecutive bullets wave in mirror image.
            c.Bullet.AddComponent<BulletWobble>().Init(Mathf.Min(0.5f + 0.1f * Stacks, 0.9f),
                shots++ % 2 == 0 ? 1f : -1f);
            var skin = Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Star, Color.white, 0.9f, 360f, 0f,
                Visuals.Kind.Dot, null, 0.4f, Visuals.Kind.Star, null, 4, true, false);
            // Skin can return null, so the rainbow tint is added only when a skin exists.
            if (skin != null) skin.AddComponent<Visuals.RainbowTint>();
        }
    }

    /// <summary>wriggles the bullet perpendicular to its travel, per frame</summary>
    public sealed class BulletWobble : MonoBehaviour
    {
        const float Freq = 11f;

        MoveTransform mt;
        float amp;
        float sign;
        float t;

        public void Init(float amplitudeUnits, float s)
        {
            amp = amplitudeUnits;
            sign = s;
            // The mover may sit on a child object; if none is found, Update does nothing.
            mt = GetComponentInChildren<MoveTransform>();
        }

        void Update()
        {
            if (mt == null) return;
            var vel = (Vector2)mt.velocity;
            // A bullet that has almost stopped is not moved and its phase does not advance.
            if (vel.sqrMagnitude < 0.01f) return;
            t += Time.deltaTime;
            // The perpendicular is recomputed from the current velocity each frame, so the wave
            // follows a curving path.
            var normal = new Vector2(-vel.y, vel.x).normalized;
            // This is the per-frame change of amp·sin(Freq·t), so added up over frames the
            // sideways offset swings between +amp and −amp on top of the bullet's own motion.
            float delta = sign * amp * Freq * Mathf.Cos(Freq * t) * Time.deltaTime;
            transform.position += (Vector3)(normal * delta);
        }
    }

    /// <summary>punch card. every 3-5 volleys, refunds one round</summary>
    public sealed class PunchCardEffect : MayhemEffect
    {
        int count;

        protected override void Begin()
        {
            Pipeline.AfterVolley += OnVolley;
        }

        protected override void End()
        {
            if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
        }

        /// <summary>
        /// The volley count starts over each round.
        /// </summary>
        protected override void OnRoundReset() => count = 0;

        void OnVolley()
        {
            // One stack needs 5 volleys, two need 4, and three or more need 3.
            if (++count < Mathf.Max(3, 6 - Stacks)) return;
            count = 0;
            // The frame is marked before ammo is added, so CoinFlipEffect's Tick does not take the
            // increase for a reload.
            Pipeline.LastRefundFrame = Time.frameCount;
            // The refund never pushes ammo above maxAmmo.
            GameApi.SetAmmo(Ammo, Mathf.Min(Ammo.maxAmmo, GameApi.GetAmmo(Ammo) + 1));
            var p = Pipeline.GunPosition;
            var col = new Color(1f, 0.4f, 0.6f);
            Visuals.Vfx.Burst(p, Visuals.Kind.Candy, col, 4, 6f, 0.7f, 0.6f, 8f);
            Visuals.Vfx.Burst(p, Visuals.Kind.Candy, new Color(0.4f, 0.8f, 1f), 4, 6f, 0.7f, 0.6f, 8f);
            Visuals.Vfx.Burst(p, Visuals.Kind.Candy, new Color(1f, 0.9f, 0.3f), 4, 6f, 0.7f, 0.6f, 8f);
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "FREE!", Color.green);
            Visuals.Sfx.Cue("punch_card", Owner.transform.position);
        }
    }
}
