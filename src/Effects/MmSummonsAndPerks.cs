/*
 * Spawned helpers and per-player perks for the chaos mode. The summon components (crate, Freddy,
 * Miku) are built by static Create methods that make a GameObject, attach the behaviour and set
 * its fields. Each then drives itself in Update until it destroys its own GameObject; Monika is a
 * one-shot static call. The MayhemEffect subclasses work through lifecycle overrides such as
 * Begin/End, Tick, OnBattleStart and OnRoundReset, and several subscribe a handler to
 * Pipeline.Modify in Begin and remove it in End to scale each ShotContext. Visuals and sounds play
 * on every client, while most damage, healing and bullet removal sit behind GameApi.IsMine or
 * GameApi.IsOwner checks.
 */
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// <summary>Medic crate: settles where it lands and heals its owner on pickup.</summary>
    public sealed class MmCrate : MonoBehaviour
    {
        /// <summary>
        /// vel starts at zero and only ever gains downward speed. landed latches true once, so the
        /// fall logic stops for the rest of the crate's life.
        /// </summary>
        Player owner; float heal, age; Vector3 vel; bool landed;
        /// <summary>
        /// heal is a percentage passed later to GameApi.HealPct and shown rounded in the popup, so
        /// 25 shows "+25%".
        /// </summary>
        public static void Create(Player owner, Vector3 pos, float heal)
        {
            var go = Vfx.Spawn(pos, Kind.Crate, Color.white, 1.6f, 271);
            var c = go.AddComponent<MmCrate>();
            c.owner = owner; c.heal = heal;
            Sfx.Cue("medic_drop", pos, 0.4f);
        }
        void Update()
        {
            // One clock drives both the 14 second expiry and the scale pulse below.
            age += Time.deltaTime;
            if (owner == null || age > 14f) { Destroy(gameObject); return; }
            if (!landed)
            {
                // Plain gravity of 14 units/s²; after 0.5 s of falling, vel.y is -7.
                vel.y -= 14f * Time.deltaTime;
                var np = transform.position + vel * Time.deltaTime;
                // Landing is judged by probing down from the current position, not from np. When
                // FreeDistance reports under 0.8 within a 0.9 probe, the crate stays where it is
                // and the proposed step is dropped.
                if (GameApi.FreeDistance(transform.position, Vector2.down, 0.9f) < 0.8f)
                {
                    landed = true;
                    Vfx.Burst(transform.position, Kind.Puff, new Color(1f, 1f, 1f, 0.6f), 4, 3f, 0.3f, 0.8f);
                }
                else transform.position = np;
            }
            // Pulses between 1.52 and 1.68 scale, about 0.8 cycles per second.
            transform.localScale = Vector3.one * (1.6f + 0.08f * Mathf.Sin(age * 5f));
            // The pickup test uses only x and y. Only the owner's distance is checked, so nobody
            // else can collect the crate.
            if (((Vector2)(owner.transform.position - transform.position)).magnitude > 1.5f) return;
            // Only the client where IsMine(owner) holds applies the heal; the burst, popup and
            // sound below play on every client.
            if (GameApi.IsMine(owner)) GameApi.HealPct(owner, heal);
            Vfx.Burst(owner.transform.position, Kind.Star, new Color(0.5f, 1f, 0.5f), 8, 5f, 0.6f, 0.6f, -2f);
            Fx.Pop(owner.transform.position + Vector3.up * 1.6f, "+" + heal.ToString("0") + "%", new Color(0.5f, 1f, 0.5f));
            Sfx.Cue("medic_drop", transform.position, 0.5f, 1.4f);
            // Destroying right after pickup makes the heal a one-time event.
            Destroy(gameObject);
        }
    }

    /// <summary>Freddy. A cutout appears off to one side of the target and creeps toward it until it gets close, then it's a jumpscare.</summary>
    public sealed class MmFreddy : MonoBehaviour
    {
        Player owner, target;
        /// <summary>
        /// speed ramps up from 3, and power scales the scare damage.
        /// </summary>
        float speed = 3f, age, power = 1f;
        /// <summary>
        /// stuck counts consecutive one-second checks with little movement; checkAt counts down to
        /// the next check.
        /// </summary>
        float stuck, checkAt = 1f;
        Vector3 checkPos;
        /// <summary>
        /// Scare sets done, so the frames left before Unity's deferred Destroy takes effect skip
        /// Update.
        /// </summary>
        bool done;
        public static void Create(Player owner, Player target, float power)
        {
            // Without a target nothing is spawned.
            if (target == null) return;
            var p = target.transform.position;
            // Spawn off towards whatever side has room; early rounds are small and there isn't always room behind them.
            float side = GameApi.ViewId(target.GetComponent<CharacterData>()) % 2 == 0 ? -1f : 1f;
            float room = GameApi.FreeDistance(p, new Vector2(side, 0f), 16f);
            // After a flip, room is measured again but not compared again, so the second side is
            // used whatever room it has.
            if (room < 6f) { side = -side; room = GameApi.FreeDistance(p, new Vector2(side, 0f), 16f); }
            // The offset is room minus 1.5 but at least 3: room 10 puts the cutout 8.5 away, and
            // room 2 puts it 3 away.
            var at = p + new Vector3(side * Mathf.Max(3f, room - 1.5f), 0, 0);
            var g = new GameObject("mm_freddy") { transform = { position = at } };
            var sr = g.AddComponent<SpriteRenderer>();
            sr.sprite = ImageBank.Get("freddy.png");
            sr.sortingOrder = 300;
            g.transform.localScale = Vector3.one * 0.9f;
            var m = g.AddComponent<MmFreddy>();
            // checkPos starts at the spawn point, so the first stuck check measures movement from
            // there.
            m.owner = owner; m.target = target; m.power = power; m.checkPos = at;
            Fx.Pop(p + Vector3.up * 2f, "...", new Color(0.9f, 0.8f, 0.5f));
            Sfx.Cue("freddy", p, 0.5f);
        }
        void Update()
        {
            if (done) return;
            // Leaves quietly if either player is gone or the target has died.
            if (owner == null || target == null || !GameApi.IsAlive(target)) { Destroy(gameObject); return; }
            age += Time.deltaTime;
            // Speeds up by 4 units/s each second and reaches the cap of 20 after 4.25 s.
            speed = Mathf.Min(20f, speed + Time.deltaTime * 4f);
            var to = target.transform.position - transform.position;
            // For the last 0.25 s of every 1.2 s cycle the cutout holds still, which gives the
            // stop-start creep; facing and sway below still run.
            bool behindCover = Mathf.Repeat(age, 1.2f) > 0.95f;
            if (!behindCover)
                transform.position = GameApi.MoveFree(transform.position, target.transform.position, speed * Time.deltaTime, 0.9f);
            // Mirrors the sprite on x to face the target while keeping the 0.9 size set in Create.
            if (to.x >= 0f) transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            else transform.localScale = new Vector3(-0.9f, 0.9f, 1f);
            // Wobbles ±5 degrees.
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Sin(age * 9f) * 5f);
            checkAt -= Time.deltaTime;
            if (checkAt <= 0f)
            {
                checkAt = 1f;
                // A check that finds under 0.5 units moved since the previous one adds to stuck;
                // any larger move resets it to zero.
                stuck = ((transform.position - checkPos).magnitude < 0.5f) ? stuck + 1f : 0f;
                checkPos = transform.position;
                // Three stalled checks in a row, about three seconds blocked, make it vanish in a
                // grey puff without scaring anyone.
                if (stuck >= 3f)
                {
                    Vfx.Burst(transform.position, Kind.Puff, new Color(0.3f, 0.3f, 0.3f, 0.8f), 8, 3f, 0.5f, 1.4f);
                    Destroy(gameObject); return;
                }
            }
            // to was measured before this frame's move, so the 1.8 trigger distance uses the
            // previous position.
            if (to.magnitude > 1.8f) return;
            Scare();
        }
        /// <summary>
        /// Effects play on every client; damage and knockback run only where the owner is local.
        /// </summary>
        void Scare()
        {
            done = true;
            var spot = target.transform.position;
            Vfx.Explosion(spot, 3f, 1.4f, false);
            Vfx.Ring(spot, Color.white, 14f, 0.3f);
            Fx.Pop(spot + Vector3.up * 1.8f, "FREDDY!!!", new Color(1f, 0.3f, 0.2f));
            Sfx.Cue("freddy_scare", spot, 0.9f);
            ShakeFx.Kick(0.8f, 0.6f);
            if (GameApi.IsMine(owner))
            {
                // Points from the cutout to the target, so the hit pushes the target away from
                // where Freddy came from.
                var away = (Vector2)(spot - transform.position);
                // 30% scaled by power, so power 1.5 deals 45%.
                GameApi.DamagePct(target, 30f * power, away, owner);
                // Adds a 0.2 upward tilt to the normalized push, normalizes again, then scales to
                // 40.
                Net.Knock(target, (away.normalized + Vector2.up * 0.2f).normalized * 40f, owner);
            }
            Destroy(gameObject);
        }
    }

    /// <summary>Just Monika. Clears every hostile bullet and nicks every enemy.</summary>
    public static class MmMonika
    {
        /// <summary>
        /// Every client sees the confetti, ring, shake, popup and sound. Only the owner's client
        /// goes past the IsMine check to clear bullets and deal damage.
        /// </summary>
        public static void Run(Player owner)
        {
            var at = owner.transform.position;
            // Confetti, since she's everywhere.
            var view = GameApi.ViewRect();
            // Forty single-particle bursts at random points inside the current view rectangle,
            // each with a random hue.
            for (int i = 0; i < 40; i++)
                Vfx.Burst(new Vector3(Mathf.Lerp(view.xMin, view.xMax, Random.value),
                          Mathf.Lerp(view.yMin, view.yMax, Random.value), 0),
                          Kind.Panel, Color.HSVToRGB(Random.value, 0.5f, 1f), 1, 0.1f, 0.25f + 0.2f * Random.value, 0.5f + Random.value);
            Vfx.Ring(at, Color.white, 16f, 0.4f);
            ShakeFx.Kick(0.5f, 0.5f);
            Fx.Pop(at + Vector3.up * 1.8f, "Just Monika.", Color.white);
            Sfx.Cue("just_monika", at, 0.7f);
            if (!GameApi.IsMine(owner)) return;
            // The owner's MayhemEffect, if present, supplies its PipelineOf for the
            // friendly-bullet test; without it, null is passed.
            var eff = owner.GetComponent<MayhemEffect>();
            var mine = eff != null ? eff.PipelineOf : null;
            // Null entries are skipped. Every bullet that IsFriendlyBullet rejects is removed.
            foreach (var b in GameApi.Bullets())
                if (b != null && !GameApi.IsFriendlyBullet(b, owner, mine)) GameApi.RemoveBullet(b);
            // A flat 9% to each player IsEnemy reports, pushed straight up.
            foreach (var p in GameApi.Players())
                if (GameApi.IsEnemy(owner, p))
                    GameApi.DamagePct(p, 9f, Vector2.up, owner);
        }
    }

    /// <summary>Miku. Hovers beside the owner and plinks notes at the nearest threat as it drifts around.</summary>
    public sealed class MmMiku : MonoBehaviour
    {
        /// <summary>
        /// Lifetime in seconds. At one note per 0.22 s, she fires about 23 notes if an enemy is
        /// always found.
        /// </summary>
        const float Life = 5f;
        static readonly Color Teal = new Color(0.15f, 0.9f, 0.9f), Pink = new Color(1f, 0.45f, 0.7f);
        Player owner;
        /// <summary>
        /// note and ring are countdowns starting at zero, so the first note and ring fire on the
        /// first frame. buff records the speed added, so it can be removed exactly once.
        /// </summary>
        float age, note, ring, buff;
        int count;
        public static void Create(Player owner)
        {
            var g = Vfx.Spawn(owner.transform.position + new Vector3(-1.8f, 2f, 0), Kind.Miku, Color.white, 2.4f, 290);
            var c = g.AddComponent<MmMiku>();
            c.owner = owner;
            // Her owner runs a touch faster for however long she's around.
            var d = owner.GetComponent<CharacterData>();
            // Speed is added only when CharacterData exists; otherwise buff stays 0, and Finish
            // and OnDestroy subtract nothing.
            if (d != null) { c.buff = 0.25f; d.stats.movementSpeed += c.buff; }
            Vfx.Ring(g.transform.position, Teal, 6f, 0.4f);
            Vfx.Burst(g.transform.position, Kind.Star, Pink, 10, 5f, 0.6f, 0.7f, -1f);
            Fx.Pop(g.transform.position + Vector3.up * 1.6f, "~ MIKU ~", Teal);
            Sfx.Cue("hatsune_miku", g.transform.position, 0.55f);
        }
        void Update()
        {
            age += Time.deltaTime;
            if (owner == null || age > Life) { Finish(); return; }
            // The target spot is 1.8 left of and 2 above the owner, bobbing ±0.25.
            var want = owner.transform.position + new Vector3(-1.8f, 2f + Mathf.Sin(age * 3f) * 0.25f, 0);
            // Using 1 - exp(-6·dt) keeps the easing independent of frame rate; at 60 fps about 10%
            // of the gap closes each frame.
            transform.position = Vector3.Lerp(transform.position, want, 1f - Mathf.Exp(-6f * Time.deltaTime));
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Sin(age * 5f) * 6f);
            ring -= Time.deltaTime;
            if (ring <= 0f) { ring = 0.5f; Vfx.Ring(transform.position, Teal, 3.5f, 0.35f); }
            note -= Time.deltaTime;
            if (note > 0f) return;
            note = 0.22f;
            // With no enemy there is no note; the countdown was already reset, so she retries one
            // interval later.
            var foe = GameApi.NearestEnemy(owner, transform.position);
            if (foe == null) return;
            var dir = (Vector2)(foe.transform.position - transform.position);
            // If the enemy sits almost on top of her, she aims right rather than normalize a
            // near-zero vector.
            dir = dir.sqrMagnitude < 0.01f ? Vector2.right : dir.normalized;
            // Alternates so it looks like she's playing something.
            var col = (count++ % 2 == 0) ? Teal : Pink;
            // count has already been incremented, so the angle uses the new value. sin(count ×
            // 1.3) × 18 sweeps each note between -18 and +18 degrees around the aim.
            var spread = Mm.Rot(dir, Mathf.Sin(count * 1.3f) * 18f);
            // Starts 0.8 units out along the unspread aim and is given spread × 15. The 4 passed
            // next is scaled by Synergy.Mult for the Multishot theme.
            Bolt.Spawn(owner, transform.position + (Vector3)(dir * 0.8f), spread * 15f,
                4f * Synergy.Mult(owner, Theme.Multishot), 2f, Kind.Star, col, 1.2f, 0f, 0.9f, -1f, 0f, 0f, true, 3f);
            Vfx.Burst(transform.position + (Vector3)(dir * 0.8f), Kind.Star, col, 1, 3f, 0.3f, 0.4f);
        }
        void Finish()
        {
            // If the owner is already gone, the speed cannot be restored; only the burst and
            // destroy run.
            var d = owner != null ? owner.GetComponent<CharacterData>() : null;
            if (d != null && buff > 0f) d.stats.movementSpeed -= buff;
            buff = 0f;
            Vfx.Burst(transform.position, Kind.Star, Teal, 12, 6f, 0.6f, 0.8f, 1f);
            Destroy(gameObject);
        }
        void OnDestroy()
        {
            // Backstop in case she's destroyed without Finish running.
            var d = owner != null ? owner.GetComponent<CharacterData>() : null;
            // Finish zeroes buff before Destroy, so after a normal finish this does nothing. It
            // subtracts only when the object is destroyed some other way.
            if (d != null && buff > 0f) { d.stats.movementSpeed -= buff; buff = 0f; }
        }
    }

    // ----------------------------------------------------------------
    // Battle modifiers: a shot damage multiplier recomputed every shot.
    /// <summary>Shared plumbing. A Pipeline.Modify handler that applies Multiplier() when it isn't about 1.</summary>
    public abstract class MmModEffect : MayhemEffect
    {
        /// <summary>
        /// Time.time at the start of the current battle. Subclasses that override OnBattleStart set
        /// it themselves, since they don't call the base.
        /// </summary>
        protected float BattleStart;

        /// <summary>
        /// Called once per projectile through Mod, so it can read live game state such as card
        /// counts or elapsed time.
        /// </summary>
        protected abstract float Multiplier();

        protected override void Begin() { Pipeline.Modify += Mod; }
        /// <summary>
        /// The null check on Pipeline lets End run even if the pipeline is already gone.
        /// </summary>
        protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }
        protected override void OnBattleStart() { BattleStart = Time.time; }

        /// <summary>
        /// Factors within 0.001 of 1 leave DamageMult alone. Any other factor multiplies into it,
        /// so modifiers on one shot stack: 1.4 and 1.2 give 1.68.
        /// </summary>
        void Mod(ShotContext c)
        {
            if (Dead) return;
            var m = Multiplier();
            if (m > 1.001f || m < 0.999f) c.DamageMult *= m;
        }
    }

    /// <summary>Opening Rush. A wide open start, then the bonus drops off.</summary>
    public sealed class MmOpeningRushEffect : MmModEffect
    {
        /// <summary>
        /// Only during the first 8 s of an active battle. Scale 1 gives 1.8, and with Scale capped
        /// at 1.5 the most is 2.2. Outside that window it returns 1, which Mod ignores.
        /// </summary>
        protected override float Multiplier() =>
            MayhemEffect.BattleActive && Time.time - BattleStart < 8f ? 1f + 0.8f * Mathf.Min(Scale, 1.5f) : 1f;

        protected override void OnBattleStart()
        {
            BattleStart = Time.time;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "RUSH!", new Color(1f, 0.6f, 0.3f));
            Sfx.Cue("opening_rush", Owner.transform.position, 0.45f);
        }
    }

    /// <summary>Rage Meter. Builds up over the round.</summary>
    public sealed class MmRageMeterEffect : MmModEffect
    {
        /// <summary>
        /// sound is the earliest Time.time the rage cue may play again; flame is the countdown to
        /// the next ember.
        /// </summary>
        float sound, flame;

        protected override void Tick()
        {
            if (Dead || !MayhemEffect.BattleActive || Vfx.Off) return;
            // Burning builds with the rage: embers at the start, fire near the end.
            var r = Mathf.Clamp01((Time.time - BattleStart) * 0.04f / 0.8f);
            if (r < 0.1f) return;
            flame -= Time.deltaTime;
            if (flame > 0f) return;
            // The ember interval shrinks from 0.5 s to 0.08 s as r grows, for example 0.29 s at r
            // = 0.5.
            flame = Mathf.Lerp(0.5f, 0.08f, r);
            Vfx.Burst(Owner.transform.position + new Vector3(Random.Range(-0.5f, 0.5f), -0.3f, 0),
                Kind.Flame, Color.Lerp(new Color(1f, 0.7f, 0.2f), new Color(1f, 0.1f, 0.1f), r), 1, 1.5f, 0.6f, 0.6f + 0.8f * r, -3f);
        }

        protected override float Multiplier()
        {
            if (!MayhemEffect.BattleActive) return 1f;
            // Grows 0.04 per second up to 0.8 at 20 s, then is multiplied by Scale capped at 1.5.
            // At 10 s with Scale 1 the factor is 1.4; the ceiling is 1 + 0.8 × 1.5 = 2.2.
            var r = Mathf.Min(0.8f, 0.04f * (Time.time - BattleStart)) * Mathf.Min(Scale, 1.5f);
            // This runs per shot, so the cue can only play when the owner fires. With Scale 1 it
            // becomes possible after 12.5 s.
            if (r > 0.5f && Time.time > sound)
            {
                sound = Time.time + 6f;   // it gets loud at the top, not every shot
                Sfx.Cue("rage_meter", Owner.transform.position, 0.4f);
            }
            return 1f + r;
        }
    }

    /// <summary>Underdog. More when the enemy has more cards.</summary>
    public sealed class MmUnderdogEffect : MmModEffect
    {
        protected override float Multiplier()
        {
            // gap is the enemy's card count minus the owner's. A gap of 3 gives 1.48, 5 or more
            // reaches the 1.8 cap, and zero or less returns 1.
            var gap = Mm.EnemyCards(Owner) - Mm.Cards(Owner);
            return gap <= 0 ? 1f : 1f + Mathf.Min(0.8f, 0.16f * gap);
        }

        protected override void OnBattleStart()
        {
            BattleStart = Time.time;
            // The banner plays only if the owner has fewer cards than the enemy when the battle
            // starts.
            if (Multiplier() > 1f)
            {
                Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "UNDERDOG", new Color(1f, 0.85f, 0.3f));
                Sfx.Cue("underdog", Owner.transform.position, 0.45f);
            }
        }
    }

    /// <summary>Collector. Scales with cards owned.</summary>
    public sealed class MmCollectorEffect : MmModEffect
    {
        /// <summary>
        /// 4% per card, capped at 60%. 10 cards give 1.4, 15 or more give 1.6, and 0 cards give
        /// exactly 1, which Mod skips.
        /// </summary>
        protected override float Multiplier() => 1f + Mathf.Min(0.6f, 0.04f * Mm.Cards(Owner));

        protected override void OnBattleStart()
        {
            BattleStart = Time.time;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "x" + Mm.Cards(Owner), new Color(0.8f, 0.9f, 1f));
            Sfx.Cue("collector", Owner.transform.position, 0.35f);
        }
    }

    // ----------------------------------------------------------------
    // Firing-cycle effects. FirstInVolley marks the first projectile of a shot.
    /// <summary>Railgun Round. Every 5th shot is a heavy slug.</summary>
    public sealed class MmRailgunEffect : MayhemEffect
    {
        /// <summary>
        /// count is the number of volleys fired this round. shot carries the slug decision from a
        /// volley's first projectile to the rest of it.
        /// </summary>
        int count;
        bool shot;

        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }
        /// <summary>
        /// Resetting count each round restarts the cycle, so the first slug of a round is always
        /// its fifth volley.
        /// </summary>
        protected override void OnRoundReset() { count = 0; }

        void Mod(ShotContext c)
        {
            // Only the first projectile advances the count. A multi-projectile shot counts once,
            // and every projectile of the 5th, 10th, 15th… volley is boosted and reskinned.
            if (c.FirstInVolley) shot = (++count) % 5 == 0;
            if (!shot) return;
            // 1.5x damage and 1.8x speed, multiplied onto whatever other handlers applied.
            c.DamageMult *= 1.5f;
            c.SpeedMult *= 1.8f;
            Vfx.Skin(c.Bullet, Kind.Bolt, new Color(0.5f, 0.95f, 1f), 1.4f, 0f, 90f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true, false);
            // Sound and shake play once per volley, not once per projectile.
            if (c.FirstInVolley)
            {
                Sfx.Cue("railgun_round", Pipeline.Muzzle, 0.55f);
                ShakeFx.Kick(0.15f, 0.2f);
            }
        }
    }

    /// <summary>Power Shot. Charges up between shots, then the next one hits hard.</summary>
    public sealed class MmPowerShotEffect : MayhemEffect
    {
        /// <summary>
        /// timer counts battle seconds toward a 10 s charge; charged holds until a shot spends it.
        /// </summary>
        float timer;
        bool charged;
        ChargeAura aura;

        protected override void Begin()
        {
            Pipeline.Modify += Mod;
            // The aura lives as long as the effect and is destroyed in End.
            aura = ChargeAura.Create(Owner, new Color(1f, 0.8f, 0.3f));
        }
        protected override void End()
        {
            if (aura != null) Destroy(aura.gameObject);
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }
        protected override void OnRoundReset() { timer = 0f; charged = false; }

        protected override void Tick()
        {
            // The aura shows progress: 0.5 after 5 s, full while charged, and 0 while the owner is
            // dead.
            if (aura != null) aura.Level = Dead ? 0f : charged ? 1f : Mathf.Clamp01(timer / 10f);
            // Charging pauses while dead or outside battle and stops once charged, so time past 10
            // s is not banked.
            if (Dead || !MayhemEffect.BattleActive || charged) return;
            timer += Time.deltaTime;
            if (timer < 10f) return;
            charged = true;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "POWER!", new Color(1f, 0.8f, 0.3f));
            Sfx.Cue("power_shot", Owner.transform.position, 0.45f);
        }

        void Mod(ShotContext c)
        {
            if (!charged) return;
            // 3x damage; with Scale capped at 1.3 the most is 3.9x.
            c.DamageMult *= 3f * Mathf.Min(Scale, 1.3f);
            Vfx.Skin(c.Bullet, Kind.Flame, new Color(1f, 0.85f, 0.4f), 2.4f, 0f, 90f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true, false);
            // The charge clears on the volley's first projectile, so later projectiles of the same
            // volley find charged false and get no boost.
            if (c.FirstInVolley)
            {
                charged = false;          // one shoot consumes the charge
                timer = 0f;
                Sfx.Cue("power_shot", Pipeline.Muzzle, 0.6f, 0.7f);
                ShakeFx.Kick(0.3f, 0.3f);
            }
        }
    }

    // ----------------------------------------------------------------
    // On-hurt effects: a real hit, 2% or more, worth reacting to.
    /// <summary>Grudge. Each hit taken makes the owner's shots hit harder.</summary>
    public sealed class MmGrudgeEffect : MmHurtEffect
    {
        /// <summary>
        /// Qualifying hits taken this round, capped at 8; the reset calls the base first, then
        /// clears them.
        /// </summary>
        int stacks;

        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }
        protected override void OnRoundReset() { base.OnRoundReset(); stacks = 0; }

        protected override void OnHurt(float pct)
        {
            // Hits under 2% are ignored and stacks stop at 8, so the popup never shows more than
            // x8.
            if (pct < 2f || stacks >= 8) return;
            stacks++;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "GRUDGE x" + stacks, new Color(1f, 0.4f, 0.3f));
            Sfx.Cue("grudge", Owner.transform.position, 0.4f);
        }

        void Mod(ShotContext c)
        {
            // Each stack adds 7%, scaled by Scale capped at 1.5. Eight stacks give 1.56 at Scale 1
            // and 1.84 at the cap.
            if (stacks > 0) c.DamageMult *= 1f + 0.07f * stacks * Mathf.Min(Scale, 1.5f);
        }
    }

    /// <summary>Second Wind. Below half health, heals, at most once every 8 seconds.</summary>
    public sealed class MmSecondWindEffect : MayhemEffect
    {
        /// <summary>
        /// Earliest Time.time for the next heal; zero after a reset means it is ready at once.
        /// </summary>
        float ready;

        protected override void OnRoundReset() { ready = 0f; }

        protected override void Tick()
        {
            // Runs only on the owning client, during an active battle, once the cooldown has
            // passed and health is under half.
            if (Dead || !MayhemEffect.BattleActive || !GameApi.IsOwner(Data) || Time.time < ready
                || GameApi.HealthFraction(Data) >= 0.5f) return;
            // The cooldown starts with the heal, so 8 s pass before the next one even if health
            // stays below half.
            ready = Time.time + 8f;
            // A 30% base, times Scale capped at 1.6, times the Guard synergy: 30% at Scale 1 with
            // synergy 1, and 48% at the Scale cap before synergy.
            GameApi.HealPct(Owner, 30f * Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Guard));
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "SECOND WIND", new Color(0.6f, 1f, 0.7f));
            Sfx.Cue("second_wind", Owner.transform.position, 0.5f);
        }
    }

    /// <summary>Adrenaline. Taking a hit buys movement speed back for a few seconds.</summary>
    public sealed class MmAdrenalineEffect : MmHurtEffect
    {
        /// <summary>
        /// buff is the speed currently added (0 when inactive); until is when it runs out.
        /// </summary>
        float until, buff;

        protected override void OnHurt(float pct)
        {
            if (pct < 2f) return;
            if (buff <= 0f)
            {
                // Scale is read when the buff starts: 0.7 at Scale 1, up to 1.12. That exact
                // amount is stored so the same value is removed later.
                buff = 0.7f * Mathf.Min(Scale, 1.6f);
                Data.stats.movementSpeed += buff;
                Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "ADRENALINE", new Color(1f, 0.5f, 0.4f));
                Sfx.Cue("adrenaline", Owner.transform.position, 0.5f);
            }
            until = Time.time + 4f;   // new hits extend it, they don't stack
        }

        /// <summary>
        /// Checked every Step: after 4 s with no qualifying hit, the speed is taken back.
        /// </summary>
        protected override void Step() { if (buff > 0f && Time.time > until) Revert(); }
        protected override void OnRoundReset() { base.OnRoundReset(); Revert(); }
        protected override void End() { Revert(); }

        /// <summary>
        /// Zeroing buff after subtracting means that calls from Step, round reset and End remove
        /// the speed at most once.
        /// </summary>
        void Revert()
        {
            if (buff > 0f) { Data.stats.movementSpeed -= buff; buff = 0f; }
        }
    }

    /// <summary>Counter Spark. Taking a hit zaps the nearest enemy back.</summary>
    public sealed class MmCounterSparkEffect : MmHurtEffect
    {
        /// <summary>
        /// Cooldown timestamp, set only when a zap actually happens.
        /// </summary>
        float ready;

        protected override void OnHurt(float pct)
        {
            if (pct < 2f || Time.time < ready) return;
            var foe = GameApi.NearestEnemy(Owner, Owner.transform.position);
            // With no enemy within 14 units, the hit is ignored and the cooldown is not spent.
            if (foe == null || Vector2.Distance(foe.transform.position, Owner.transform.position) > 14f) return;
            ready = Time.time + 1f;
            ChainZapEffect.Zap(Owner.transform.position, foe.transform.position);
            Sfx.Cue("counter_spark", Owner.transform.position, 0.5f);
            // Zap and sound play everywhere. The 9% hit (up to 14.4% with Scale capped at 1.6)
            // lands only on the owning client, pushed away from the owner.
            if (GameApi.IsOwner(Data))
                GameApi.DamagePct(foe, 9f * Mathf.Min(Scale, 1.6f), foe.transform.position - Owner.transform.position, Owner);
        }
    }

    // ----------------------------------------------------------------
    // Special.
    /// <summary>Last Gift. On a real death, a final blast.</summary>
    public sealed class MmLastGiftEffect : MayhemEffect
    {
        /// <summary>
        /// Latches after the blast, so a dead owner triggers it only once per round.
        /// </summary>
        bool fired;

        protected override void OnRoundReset() { fired = false; }

        protected override void Tick()
        {
            // Polled each Tick; it fires on the first tick of an active battle where Data.dead is
            // true.
            if (!Data.dead || fired || !MayhemEffect.BattleActive) return;
            fired = true;
            var at = Owner.transform.position;
            Vfx.Explosion(at, 5f, 1.6f, true);
            Fx.Pop(at + Vector3.up * 1.8f, "LAST GIFT", new Color(1f, 0.6f, 0.3f));
            Sfx.Cue("last_gift", at, 0.8f);
            // The 40 passed to Combat.Blast is scaled by the owner's Explosive synergy.
            Combat.Blast(Owner, at, 6f, 40f * Synergy.Mult(Owner, Theme.Explosive), 22f, 0.5f, null);
        }
    }

    /// <summary>Packed Lunch. At battle start, heals.</summary>
    public sealed class MmPackedLunchEffect : MayhemEffect
    {
        /// <summary>
        /// Skipped if the owner is dead. Popup and sound play on every client, but the heal (35%
        /// times Scale capped at 1.6, up to 56%) runs only where IsOwner(Data) holds.
        /// </summary>
        protected override void OnBattleStart()
        {
            if (Dead) return;
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "LUNCH!", new Color(1f, 0.85f, 0.4f));
            Sfx.Cue("packed_lunch", Owner.transform.position, 0.45f);
            if (GameApi.IsOwner(Data))
                GameApi.HealPct(Owner, 35f * Mathf.Min(Scale, 1.6f));
        }
    }

    // ----------------------------------------------------------------
    /// <summary>Hunter's Axe. Blocking throws an axe along the aim direction.</summary>
    public sealed class MmAxeThrowEffect : MmBlockEffect
    {
        /// <summary>
        /// A 4 second cooldown reported to the base block effect.
        /// </summary>
        protected override float Cooldown => 4f;

        protected override void OnBlock()
        {
            var dir = Data.aimDirection;
            // An aim of length 0.1 or less falls back to throwing right; otherwise the aim is
            // normalized before MmAxe.Create.
            dir = dir.sqrMagnitude > 0.01f ? (Vector2)dir.normalized : Vector2.right;
            MmAxe.Create(Owner, dir);
        }
    }
}
