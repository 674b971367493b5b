using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MildMayhem.Visuals;

// ==== file: Effects/ShotPipeline.cs ====
namespace MildMayhem.Effects
{
    // Routes every bullet a gun fires through the registered shot modifiers.
    public sealed class ShotPipeline : MonoBehaviour
    {
        public event Action<ShotContext> Modify;
        public event Action AfterVolley;

        public GameObject LastBullet { get; private set; }
        public int LastRefundFrame = -10;

        public Vector3 GunPosition
        {
            get { return gun != null ? gun.transform.position : Vector3.zero; }
        }

        // Where the current volley started for half a second after it was fired,
        // the gun's position after that.
        public Vector3 Muzzle
        {
            get { return Time.time - volleyTime < 0.5f ? volleyOrigin : GunPosition; }
        }

        // The volley's heading for half a second after it was fired, then the
        // owner's aim, falling back to the last volley's heading.
        public Vector2 Aim
        {
            get
            {
                if (Time.time - volleyTime < 0.5f) return volleyDir;
                if (ownerData != null && ownerData.aimDirection.sqrMagnitude > 0.01f)
                    return ownerData.aimDirection.normalized;
                return volleyDir;
            }
        }

        public const float MaxDamageMult = 2.2f;
        public const float MaxSpeedMult = 1.5f;

        private readonly HashSet<int> seen = new HashSet<int>();
        private int lastFrame = -10;
        private Vector3 volleyOrigin;
        private Vector2 volleyDir = Vector2.right;
        private float volleyTime = -10f;
        private CharacterData ownerData;

        private Gun gun;
        private GunAmmo ammo;
        private int lastAmmo = -1;
        private int scanFrames;
        private bool open;
        private bool logged;

        /// <summary>
        /// One pipeline per gun. On later calls the ammo passed is ignored and the first one is
        /// kept.
        /// </summary>
        public static ShotPipeline For(Gun gun, GunAmmo ammo)
        {
            ShotPipeline p = gun.GetComponent<ShotPipeline>();
            if (p != null) return p;
            p = gun.gameObject.AddComponent<ShotPipeline>();
            p.gun = gun;
            p.ownerData = gun.GetComponentInParent<CharacterData>();
            p.ammo = ammo;
            gun.ShootPojectileAction += p.OnShoot;
            return p;
        }

        public bool IsOurs(GameObject bullet)
        {
            return bullet != null && seen.Contains(bullet.GetInstanceID());
        }

        private void OnShoot(GameObject bullet)
        {
            Handle(bullet);
        }

        private void Handle(GameObject bullet)
        {
            // Seen set membership makes handling idempotent: a bullet reported by both the action
            // and the scan is modified only once.
            if (bullet == null || !seen.Add(bullet.GetInstanceID())) return;
            // Mark the bullet's hit object as seen too so the scan does not
            // handle it a second time.
            ProjectileHit hitChild = bullet.GetComponentInChildren<ProjectileHit>();
            if (hitChild != null) seen.Add(hitChild.gameObject.GetInstanceID());
            // Bounds memory. After a clear, earlier ids count as new again.
            if (seen.Count > 3000) seen.Clear();
            if (!logged) { logged = true; Plugin.Log.LogInfo("Shot pipeline received its first bullet"); }

            ShotContext ctx = new ShotContext();
            ctx.Bullet = bullet;
            // All bullets handled within one frame form one volley. Only the first of them records
            // origin, time and heading.
            ctx.FirstInVolley = Time.frameCount != lastFrame;
            lastFrame = Time.frameCount;
            open = true;
            LastBullet = bullet;
            if (ctx.FirstInVolley)
            {
                volleyOrigin = bullet.transform.position;
                volleyTime = Time.time;
                MoveTransform mt = bullet.GetComponentInChildren<MoveTransform>();
                Vector2 dir = mt != null ? (Vector2)mt.velocity : Vector2.zero;
                if (dir.sqrMagnitude > 0.01f) volleyDir = dir.normalized;
                else if (ownerData != null && ownerData.aimDirection.sqrMagnitude > 0.01f)
                    volleyDir = ownerData.aimDirection.normalized;
            }

            // Each subscriber runs on its own, so one throwing modifier neither stops the rest nor
            // skips the scaling below.
            Action<ShotContext> h = Modify;
            if (h != null)
                foreach (Action<ShotContext> m in h.GetInvocationList())
                {
                    try { m(ctx); }
                    catch (Exception e) { Guard.Report("shot modifier", e); }
                }

            try
            {
                // Damage is always rescaled, even at 1, but clamped to 0.1–2.2, so a requested 3x
                // lands as 2.2x. Speed is touched only when it differs from 1, and is clamped to
                // 0.5–1.5.
                GameApi.ScaleBulletDamage(bullet, Mathf.Clamp(ctx.DamageMult, 0.1f, MaxDamageMult));
                if (!Mathf.Approximately(ctx.SpeedMult, 1f))
                    GameApi.ScaleBulletSpeed(bullet, Mathf.Clamp(ctx.SpeedMult, 0.5f, MaxSpeedMult));
            }
            catch (Exception e) { Guard.Report("bullet scale", e); }
        }

        private void Update()
        {
            int now = GameApi.GetAmmo(ammo);
            // Ammo fell with no bullet reported in the last 3 frames, so the next 4 LateUpdates
            // scan nearby projectiles. The first reading only sets the baseline, because lastAmmo
            // starts at -1.
            if (lastAmmo >= 0 && now < lastAmmo && (Time.frameCount - lastFrame) > 3)
                scanFrames = 4;
            lastAmmo = now;
        }

        private void LateUpdate()
        {
            if (scanFrames > 0)
            {
                scanFrames--;
                try { Scan(); }
                catch (Exception e) { Guard.Report("bullet scan", e); }
            }

            // AfterVolley fires once per frame that handled any bullet, after every bullet of that
            // frame has been modified.
            if (!open) return;
            open = false;

            Action h = AfterVolley;
            if (h == null) return;
            foreach (Action m in h.GetInvocationList())
            {
                try { m(); }
                catch (Exception e) { Guard.Report("after volley", e); }
            }
        }

        // Safety net for bullets that never report through ShootPojectileAction.
        private void Scan()
        {
            ProjectileHit[] all = UnityEngine.Object.FindObjectsOfType<ProjectileHit>();
            Vector3 here = GunPosition;
            for (int i = 0; i < all.Length; i++)
            {
                ProjectileHit ph = all[i];
                if (ph == null) continue;
                // 25 is 5 units squared, so only projectiles within 5 units of the gun are picked
                // up.
                if ((ph.transform.position - here).sqrMagnitude > 25f) continue;
                if (seen.Contains(ph.gameObject.GetInstanceID())) continue;
                Handle(ph.gameObject);
            }
        }

        /// <summary>
        /// Unhooks from the gun so a destroyed pipeline is not called back.
        /// </summary>
        private void OnDestroy()
        {
            if (gun == null) return;
            gun.ShootPojectileAction -= OnShoot;
        }
    }
}

// ==== file: Effects/SlamWatch.cs ====
namespace MildMayhem.Effects
{
    // Punch any victim moving fast enough and watch for them to stop dead.
    public sealed class SlamWatch : MonoBehaviour
    {
        /// <summary>
        /// Replacing any existing watcher keeps one per victim and restarts its clock on each new
        /// hit.
        /// </summary>
        public static void Start(Player victim, Player source)
        {
            SlamWatch old = victim.GetComponent<SlamWatch>();
            if (old != null) Destroy(old);
            SlamWatch w = victim.gameObject.AddComponent<SlamWatch>();
            w.victim = victim;
            w.source = source;
        }

        private Player victim;
        private Player source;
        private Vector3 prev;
        private float prevSpeed;
        private float age;
        private bool started;

        private void Update()
        {
            if (victim == null) { Destroy(this); return; }
            // Floored so the speed division never divides by zero.
            float dt = Mathf.Max(0.0001f, Time.deltaTime);
            age += dt;
            Vector3 p = victim.transform.position;
            // There is no previous position on the first frame, so speed reads 0 there.
            float speed = started ? ((Vector2)(p - prev)).magnitude / dt : 0f;
            prev = p;
            started = true;

            // A slam is a sudden stop: previous speed above 18 and current speed under 35% of it,
            // for example 30 u/s dropping below 10.5. The first 0.08s is ignored.
            if (age > 0.08f && prevSpeed > 18f && speed < prevSpeed * 0.35f)
            {
                Slam(prevSpeed, p);
                Destroy(this);
                return;
            }

            prevSpeed = speed;
            // With no sudden stop within 1.6s, the watcher gives up silently.
            if (age > 1.6f) Destroy(this);
        }

        private void Slam(float speed, Vector3 pos)
        {
            // Damage is 12% to 30% of max health, linear up to 50 u/s. At 30 u/s, t is 0.6, which
            // gives 22.8%.
            float t = Mathf.Clamp01(speed / 50f);
            float dmg = GameApi.MaxHealthOf(victim) * Mathf.Lerp(0.12f, 0.30f, t);
            Net.Damage(victim, new Vector2(0f, -1f) * dmg, pos, source, true);
            Vfx.Explosion(pos, 1.8f, 0.8f);
            Fx.Pop(pos + Vector3.up * 1.4f, "SLAM!", new Color(1f, 0.5f, 0.3f));
            Sfx.Cue("slam", pos, 0.8f);
            ShakeFx.Kick(0.3f, 0.3f);
        }
    }
}

// ==== file: Effects/PoisonDot.cs ====
namespace MildMayhem.Effects
{
    // Half a card's worth of grief, ticking for a few seconds.
    public sealed class PoisonDot : MonoBehaviour
    {
        public static void Apply(Player owner, Player victim, float totalPct, float seconds)
        {
            // Only the owner's client applies poison, so it ticks once rather than once per
            // client.
            if (victim == null || owner == null || !GameApi.IsMine(owner)) return;
            PoisonDot d = victim.GetComponent<PoisonDot>();
            // Reapplying refreshes rate and duration instead of stacking a second component. The
            // tick timer keeps running.
            if (d == null)
            {
                d = victim.gameObject.AddComponent<PoisonDot>();
                Sfx.Cue("poison", victim.transform.position, 0.4f);
            }
            d.victim = victim;
            d.owner = owner;
            // The total is split into 0.5s ticks. For example, 0.2 over 3s gives 6 ticks of about
            // 0.033.
            d.perTick = totalPct / (seconds / 0.5f);
            d.left = seconds;
        }

        private Player victim;
        private Player owner;
        private float perTick;
        private float left;
        private float tick;

        private void Update()
        {
            if (victim == null || owner == null || !GameApi.IsAlive(victim)) { Destroy(this); return; }
            left -= Time.deltaTime;
            tick -= Time.deltaTime;
            // tick starts at 0, so the first damage lands on the first frame.
            if (tick <= 0f)
            {
                tick = 0.5f;
                GameApi.DamagePct(victim, perTick, Vector2.up, owner);
                Vfx.Burst(victim.transform.position, Kind.Drop, new Color(0.5f, 1f, 0.3f), 2, 2.5f, 0.5f, 0.4f, -2f);
            }
            if (left <= 0f) Destroy(this);
        }
    }
}

// ==== file: Effects/NetEvents.cs ====
namespace MildMayhem.Effects
{
    internal static class NetEvents
    {
        public static void Init()
        {
            // These ids must match the ids passed to Net.Event by the senders: 1 is the meteor
            // wave and 2 is the strike.
            Net.Register(1, (actor, target, seed, data) => MeteorFx.SpawnWave(actor, data));

            Net.Register(2, (actor, target, seed, data) =>
            {
                float[] v = Net.Split(data);
                // The sender puts the strike's owner in actor and its target in target, and Create
                // takes them in that order.
                Player victim = actor;
                Player source = target;
                // The payload is "mode,offset,cue". Missing fields fall back to lightning, no
                // offset and cue 0.
                var mode = v.Length > 0 && v[0] > 0.5f ? StrikeFx.Mode.Cow : StrikeFx.Mode.Lightning;
                StrikeFx.Create(victim, source, mode, v.Length > 1 ? v[1] : 0f, v.Length > 2 ? (int)v[2] : 0);
            });

            Net.Register(3, (actor, target, seed, data) =>
            {
                float[] v = Net.Split(data);
                // The fuse defaults to 3 when no value is sent. Without a target nothing is
                // attached.
                if (target != null) BombFx.Attach(actor, target, v.Length > 0 ? v[0] : 3f);
            });

            Net.Register(4, (actor, target, seed, data) =>
                DuckRampageEffect.Spawn(actor, target, seed, Net.Split(data)));

            Net.Register(6, (actor, target, seed, data) =>
                BrimstoneBeam.Fire(actor, Net.Split(data)));
        }
    }
}

// ==== file: Visuals/MeteorFx.cs ====
namespace MildMayhem.Effects
{
    public sealed class MeteorFx : MonoBehaviour
    {
        private const float Speed = 30f;

        private Player owner;
        private Vector3 start;
        private Vector3 target;
        private float delay;
        private GameObject body;
        private GameObject warn;
        private float age;
        private float trail;
        private bool flying;
        private bool done;

        public static void SpawnWave(Player owner, string data)
        {
            float[] v = Net.Split(data);
            // Five floats per meteor: start x, start y, impact x, impact y, delay. Leftover floats
            // that do not fill a group are ignored.
            int count = v.Length / 5;
            for (int i = 0; i < count; i++)
                Create(owner,
                    new Vector3(v[i * 5], v[i * 5 + 1], 0f),
                    new Vector3(v[i * 5 + 2], v[i * 5 + 3], 0f),
                    v[i * 5 + 4]);
            if (count > 0 && !Vfx.Off)
                Sfx.Cue("sky_is_falling", null, 0.45f);
        }

        // Host decides where they land so every client sees the same wave.
        public static void Launch(Player owner, int count, int seed)
        {
            Rect view = GameApi.ViewRect();
            // Each Sky card past the first adds one meteor, at most 3 extra.
            count += Mathf.Min(Synergy.Extra(owner, Theme.Sky), 3);
            System.Random rng = Rand.Make(seed);

            List<Player> foes = new List<Player>();
            foreach (Player p in GameApi.Players())
                if (GameApi.IsEnemy(owner, p)) foes.Add(p);

            var wave = new List<float>();
            for (int i = 0; i < count; i++)
            {
                float x, impactY, sx, delay;
                // Every third meteor (i % 3 == 2) falls at a random spot in view. The rest cycle
                // through foes. With no foes, all are random.
                if (foes.Count > 0 && i % 3 != 2)
                {
                    // aimed: two of three land where their target is standing
                    Player foe = foes[i % foes.Count];
                    Vector3 p = foe.transform.position;
                    Vector2 vel = GameApi.VelocityOf(foe);
                    // Leads the foe by 0.7s of horizontal velocity, capped at 14 u/s (at most 9.8
                    // units), plus up to ±1.2 jitter.
                    x = p.x + Mathf.Clamp(vel.x, -14f, 14f) * 0.7f +
                        ((float)rng.NextDouble() - 0.5f) * 2.4f;
                    // plant them on whatever is beneath that spot, never buried in it
                    impactY = Mathf.Max(GameApi.GroundY(new Vector2(x, p.y + 0.6f), 40f), p.y - 0.4f);
                }
                else
                {
                    x = Mathf.Lerp(view.xMin + 2f, view.xMax - 2f, (float)rng.NextDouble());
                    impactY = GameApi.GroundY(new Vector2(x, view.yMax), 80f);
                }
                // Start x is within ±6 of impact x, so meteors fall at a slant.
                sx = x + ((float)rng.NextDouble() - 0.5f) * 12f;
                // Meteors are staggered 0.14s apart plus up to 0.12s jitter. Meteor 3 waits
                // 0.42–0.54s.
                delay = (i * 0.14f) + (float)rng.NextDouble() * 0.12f;

                wave.Add(sx);
                // Spawns 3 units above the top of the view.
                wave.Add(view.yMax + 3f);
                wave.Add(x);
                wave.Add(impactY);
                wave.Add(delay);
            }

            // Only resolved positions are sent, so clients never recompute ground or foe
            // positions.
            Net.Event(1, owner, null, seed, Net.Join(wave.ToArray()));
        }

        private static void Create(Player owner, Vector3 start, Vector3 target, float delay)
        {
            GameObject go = new GameObject("mm_meteor");
            go.transform.position = start;
            MeteorFx m = go.AddComponent<MeteorFx>();
            m.owner = owner;
            m.start = start;
            m.target = target;
            m.delay = delay;
            // The warning outlives the wait plus the flight plus 0.05s. A delay of 0.2 with a
            // 30-unit fall at speed 30 gives 1.25s.
            m.warn = Vfx.Telegraph(target + Vector3.up * 0.2f,
                new Color(1f, 0.3f, 0.2f, 0.9f), 6.5f,
                delay + Vector3.Distance(start, target) / Speed + 0.05f);
        }

        private void Update()
        {
            try
            {
                Step();
            }
            catch (Exception e)
            {
                // A failing meteor is removed with its warning instead of throwing every frame.
                Guard.Report("meteor", e);
                Kill();
            }
        }

        private void Step()
        {
            if (done) return;
            float dt = Time.deltaTime;
            age += dt;

            if (!flying)
            {
                if (age < delay) return;
                flying = true;
                body = Vfx.Spawn(start, Kind.Meteor, Color.white, 2.6f, 290);
                // Parented so that destroying the meteor also removes the body.
                if (body != null) body.transform.SetParent(transform, true);
                Sfx.PlayAt(Snd.MeteorFall, target, 0.45f,
                    0.9f + UnityEngine.Random.value * 0.3f);
            }

            Vector3 to = target - transform.position;
            float d = to.magnitude;
            float step = Speed * dt;
            // Snaps to the target when within one frame's step, so it never overshoots.
            if (d <= step + 0.05f) { Impact(target); return; }

            to /= d;
            Vector3 next = transform.position + to * step;
            transform.position = next;
            if (body != null)
                body.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg + 90f);

            trail -= dt;
            if (trail <= 0f && !Vfx.Off)
            {
                trail = 0.02f;
                Vfx.Spawn(next, Kind.Flame, new Color(1f, 0.8f, 0.5f, 0.85f), 1.7f, 285)
                    .AddComponent<Particle>().Init(Vector2.zero, 0f, 0.35f, 0.1f);
                Vfx.Spawn(next, Kind.Puff, new Color(0.3f, 0.28f, 0.28f, 0.5f), 1.4f, 283)
                    .AddComponent<Particle>().Init(new Vector2(0f, 1f), 0f, 0.6f, 2.2f);
            }
        }

        private void Impact(Vector3 at)
        {
            done = true;
            Vfx.Explosion(at, 3.4f, 1.3f);
            Sfx.MeteorImpact(at);
            Vfx.Burst(at, Kind.Dot, new Color(0.3f, 0.25f, 0.2f), 10, 11f, 1f, 0.7f, 18f);
            // Radius grows with the square root of the multiplier and damage grows linearly. At
            // 1.6, that is radius about 4.93 and damage 35.2.
            float m = Synergy.Mult(owner, Theme.Sky, Theme.Explosive);
            Combat.Blast(owner, at, 3.9f * Mathf.Sqrt(m), 22f * m, 17f, 0.55f, null);
            Kill();
        }

        private void Kill()
        {
            done = true;
            if (warn != null) Destroy(warn);
            Destroy(gameObject);
        }
    }
}

// ==== file: Visuals/StrikeFx.cs ====
namespace MildMayhem.Effects
{
    // A telegraphed vertical strike: lightning rod or a cow from above.
    public sealed class StrikeFx : MonoBehaviour
    {
        public enum Mode { Lightning, Cow }

        private readonly static Color Yellow = new Color(1f, 0.95f, 0.4f);
        private readonly static Color Red = new Color(1f, 0.35f, 0.3f);

        private Player owner;
        private Player target;
        private Vector3 spot;
        private Mode mode;
        private float delay;
        private float lockAt;
        private float damage;
        private float radius;
        private float knock;
        private float t;
        private float flash;
        private float offset;
        private int cueId;
        private bool struck;
        private bool locked;
        private GameObject cow;
        private GameObject marker;

        public static void Create(Player owner, Player target, Mode mode, float offsetX = 0f, int cue = 0)
        {
            if (target == null) return;
            GameObject go = new GameObject("mm_strike");
            StrikeFx s = go.AddComponent<StrikeFx>();
            s.owner = owner;
            s.target = target;
            s.mode = mode;
            s.offset = offsetX;
            s.cueId = cue;
            // The ternary fallback is unreachable, because a null target has already returned
            // above.
            s.spot = target != null ? target.transform.position + new Vector3(offsetX, 0f, 0f)
                : go.transform.position;
            go.transform.position = s.spot;

            // Lightning is faster and lighter; the cow is slower, wider and hits harder. lockAt
            // must stay below delay.
            if (mode == Mode.Lightning) { s.delay = 1.0f; s.lockAt = 0.65f; s.damage = 28f; s.radius = 3.1f; s.knock = 9f; }
            else { s.delay = 1.3f; s.lockAt = 0.85f; s.damage = 54f; s.radius = 3.9f; s.knock = 19f; }

            s.marker = Vfx.Telegraph(s.spot, mode == Mode.Lightning ? Yellow : Red, s.radius * 2.1f, s.delay);
            if (mode == Mode.Cow) Sfx.Cue("cow_from_above", s.spot, 0.6f, 0.9f + UnityEngine.Random.value * 0.2f);
        }

        // Host picks the spot; one telegraph and one strike for everyone.
        public static void Launch(Player owner, Player target, Mode mode, float offsetX = 0f, int cue = 0)
        {
            if (target == null) return;
            // Invariant culture keeps the decimal point from clashing with the comma separator.
            // The offset is rounded to 2 decimals.
            Net.Event(2, owner, target, 0,
                (mode == Mode.Cow ? "1" : "0") + "," + offsetX.ToString("0.##",
                    System.Globalization.CultureInfo.InvariantCulture) + "," + cue);
        }

        private void Update()
        {
            try
            {
                Step();
            }
            catch (Exception e)
            {
                Guard.Report("strike", e);
                Destroy(gameObject);
            }
        }

        private void Step()
        {
            if (struck) return;
            float dt = Time.deltaTime;
            t += dt;

            if (!locked)
            {
                // Frame-rate-independent follow. At 60 fps, each frame closes about 21% of the
                // gap.
                if (target != null && GameApi.IsAlive(target))
                    spot = Vector3.Lerp(spot, target.transform.position + new Vector3(offset, 0f, 0f),
                        1f - Mathf.Exp(-14f * dt));
                // After locking, the spot stops following, which leaves time to dodge the strike.
                if (t >= lockAt) locked = true;
            }

            // marker sits on the ground, not floating at the player's height
            if (marker != null)
                marker.transform.position = new Vector3(spot.x, spot.y - 0.3f, 0f);

            flash -= dt;
            if (flash <= 0f)
            {
                // Rings pulse twice as fast once the spot is locked.
                flash = locked ? 0.1f : 0.2f;
                Vfx.Ring(spot, mode == Mode.Lightning ? Yellow : Red, radius * (locked ? 1.4f : 2f), 0.2f);
            }

            if (mode == Mode.Cow)
            {
                // The cow falls during the last 0.55s. f*f makes it accelerate. With delay 1.3, it
                // appears at 0.75s, before the lock.
                float fall = delay - 0.55f;
                if (cow == null && t >= fall)
                    cow = Vfx.Spawn(spot + Vector3.up * 16f, Kind.Cow, Color.white, 3.6f, 310);
                if (cow != null)
                {
                    float f = Mathf.Clamp01((t - fall) / 0.55f);
                    cow.transform.position = Vector3.Lerp(spot + Vector3.up * 16f, spot + Vector3.up * 0.9f, f * f);
                    cow.transform.Rotate(0f, 0f, -240f * dt);
                }
            }

            if (t >= delay) Strike();
        }

        private void Strike()
        {
            struck = true;
            if (cow != null) Destroy(cow);

            // blast anchored at ground level
            Vector3 bottom = spot + Vector3.down * 0.4f;

            if (mode == Mode.Lightning)
            {
                // The bolt starts 15 above and 1.5 to the right of the ground point, in 7
                // segments.
                Vector3 prev = bottom + new Vector3(1.5f, 15f, 0f);
                for (int i = 1; i <= 7; i++)
                {
                    // 1/(8-i) spreads the remaining distance evenly: 1/7 of it, then 1/6, and so
                    // on. The last point is exactly the ground.
                    Vector3 next = i == 7 ? bottom
                        : Vector3.Lerp(prev, bottom, 1f / (8 - i)) + new Vector3(UnityEngine.Random.Range(-1.3f, 1.3f), 0f, 0f);
                    Vfx.Beam(prev, next, new Color(Yellow.r, Yellow.g, Yellow.b, 0.9f), 1.6f, 0.4f);
                    Vfx.Beam(prev, next, new Color(1f, 1f, 1f, 0.95f), 0.6f, 0.3f);
                    prev = next;
                }
                Vfx.Burst(bottom, Kind.Star, Yellow, 18, 12f, 0.7f, 1f, 0f);
                Vfx.Ring(bottom, Yellow, radius * 2.8f, 0.45f);
                Vfx.Ring(bottom, Color.white, radius * 1.6f, 0.2f);
                ShakeFx.Kick(0.4f, 0.35f);
                Sfx.Cue(cueId == 1 ? "storm_caller" : "lightning_rod", bottom, 0.8f);
                Fx.Pop(bottom + Vector3.up * 1.5f, "ZAP!", Yellow);
            }
            else
            {
                Vfx.Explosion(bottom, radius * 0.9f, 1.4f);
                Vfx.Burst(bottom, Kind.Puff, new Color(0.95f, 0.95f, 0.95f, 0.9f), 12, 8f, 0.8f, 2f, 0f);
                Sfx.PlayAt(Snd.Impact, bottom, 0.7f, 0.7f);
                Sfx.Cue("cow_from_above", bottom, 0.6f, 1.25f, 0.05f);
                Fx.Pop(bottom + Vector3.up * 1.6f, "MOO!", Color.white);
            }

            // Lightning scales with Sky only. The cow scales with Sky and Explosive together,
            // capped at 1.6.
            float m = mode == Mode.Cow
                ? Synergy.Mult(owner, Theme.Sky, Theme.Explosive) : Synergy.Mult(owner, Theme.Sky);
            Combat.Blast(owner, bottom, radius * Mathf.Sqrt(m), damage * m, knock, 0.5f, null);

            if (marker != null) Destroy(marker);
            // struck already stops Step, so the short destroy delay does not strike twice.
            Destroy(gameObject, 0.1f);
        }
    }
}

// ==== file: Visuals/Synergy.cs ====
namespace MildMayhem.Effects
{
    internal static class Synergy
    {
        private readonly static Dictionary<Theme, string[]> Keys = new Dictionary<Theme, string[]>
        {
            { Theme.Sky, new[] { "sky is falling", "cow from above", "lightning rod", "storm caller", "zap", "thunder", "lightning", "meteor" } },
            { Theme.Explosive, new[] { "sky is falling", "cow from above", "ticking time bomb", "firework", "traps", "singularity", "mine layer", "explosive", "bomb", "implode" } },
            { Theme.Swarm, new[] { "bee swarm", "meeseeks", "poke ball", "rubber duck", "pinata", "swarm", "homing", "drone" } },
            { Theme.Fire, new[] { "lighter", "campfire", "brimstone", "fire", "flame", "burn", "napalm" } },
            { Theme.Luck, new[] { "coin flip", "clover", "slot machine", "dead man", "d100", "pirate", "luck", "dice", "gambl" } },
            { Theme.Mobility, new[] { "energy drink", "banana", "moon boots", "running start", "jump", "teleport", "float", "fast" } },
            { Theme.Guard, new[] { "panic button", "bullet eater", "time bubble", "campfire", "master sword", "nova block", "last stand", "iron will", "tank", "defender", "shield", "huge", "pristine" } },
            { Theme.Multishot, new[] { "sneezing fit", "party popper", "echo chamber", "buckshot", "burst", "barrage", "twin", "shotgun" } }
        };

        public static int Count(Player p, Theme t)
        {
            CharacterData data = p != null ? p.GetComponent<CharacterData>() : null;
            if (data == null || data.currentCards == null) return 0;

            // Every Theme must have an entry here, or the indexer throws.
            string[] keys = Keys[t];
            HashSet<string> seen = new HashSet<string>();
            // Counts distinct matching card names. Copies of one card count once, and a card
            // counts once per theme however many keys it contains.
            foreach (CardInfo card in data.currentCards)
            {
                if (card == null || string.IsNullOrEmpty(card.cardName)) continue;
                string name = card.cardName.ToLowerInvariant();
                for (int i = 0; i < keys.Length; i++)
                    if (name.Contains(keys[i])) { seen.Add(name); break; }
            }
            return seen.Count;
        }

        public static int Extra(Player p, Theme t)
        {
            // The first matching card gives no bonus.
            return Mathf.Max(0, Count(p, t) - 1);
        }

        public static float Mult(Player p, Theme t)
        {
            // +10% per extra card, capped at +35%. Five matching cards would give 0.4, so they
            // yield 1.35.
            return 1f + Mathf.Min(0.35f, 0.1f * Extra(p, t));
        }

        // Two themes' payoffs together never go past +60%.
        public static float Mult(Player p, Theme a, Theme b)
        {
            // 1.35 × 1.35 is 1.82, so that case is held at 1.6.
            return Mathf.Min(1.6f, Mult(p, a) * Mult(p, b));
        }

        /// <summary>
        /// Card names are lowercased before matching, so part only matches when it is lowercase
        /// itself.
        /// </summary>
        public static bool Has(Player p, string part)
        {
            CharacterData data = p != null ? p.GetComponent<CharacterData>() : null;
            if (data == null || data.currentCards == null) return false;
            foreach (CardInfo card in data.currentCards)
                if (card != null && !string.IsNullOrEmpty(card.cardName) && card.cardName.ToLowerInvariant().Contains(part))
                    return true;
            return false;
        }
    }
}
