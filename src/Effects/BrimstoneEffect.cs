/*
 * Turns a shooter's bullets into invisible, harmless carriers and replaces their hits with a timed
 * beam. BrimstoneEffect hooks the shot pipeline: Modify strips each bullet, and AfterVolley has
 * the owning client compute a power value and send it as a network event with a rising pulse
 * counter. BrimstoneBeam is a per-player component whose static Fire stores that power and pushes
 * the beam's end time forward. Its Update fades a brightness envelope in and out, draws the beam
 * and spawns sparks, sound and shake. Only the shooter's own client applies damage, knockback and
 * life steal, on a fixed tick.
 */
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>Bullets are hidden and deal no damage; instead each volley fires a short beam along the
    /// aim. The owner sends the volley's power (stacks, synergy and damage multiplier) over the network
    /// and every client renders the beam.</summary>
    public sealed class BrimstoneEffect : MayhemEffect
    {
        /// <summary>
        /// Incremented before sending, so the first volley's event carries 1.
        /// </summary>
        private int pulses;
        protected override void Begin() { Pipeline.Modify += Mod; Pipeline.AfterVolley += OnVolley; }
        protected override void End()
        {
            // When there is no pipeline, End has nothing to detach and does nothing.
            if (Pipeline == null) return;
            Pipeline.Modify -= Mod; Pipeline.AfterVolley -= OnVolley;
        }

        private void Mod(ShotContext c)
        {
            // Inactive children are searched too, so parts that switch on later are also hidden
            // and zeroed.
            foreach (Renderer r in c.Bullet.GetComponentsInChildren<Renderer>(true)) r.enabled = false;
            foreach (ProjectileHit ph in c.Bullet.GetComponentsInChildren<ProjectileHit>(true)) ph.damage = 0f;
            c.Bullet.AddComponent<MmQuickKill>();
        }

        private void OnVolley()
        {
            if (Dead || !GameApi.IsOwner(Data)) return;
            // Stacks count for at most 1.6. For example, Scale 2, synergy 1 and LastDamageMult
            // 1.25 give 1.6 × 1 × 1.25 = 2.0. Non-owners returned on the line above, so only one
            // client sends per volley.
            float power = Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Fire, Theme.Multishot) * Pipeline.LastDamageMult;
            Net.Event(Net.EvBrimstone, Owner, null, ++pulses, Net.Join(power));
        }
    }

    /// <summary>Three-layer blood-red line beam with a sine wobble (wide faint outer, saturated mid,
    /// thin white core), falling back to a plain beam if the lines are missing. Runs for a short time
    /// after each volley: follows the aim, sparks where it ends, bursts and shakes on start, loops its
    /// sound. On the owner's client it damages, knocks back and life-steals from enemies it touches.</summary>
    public sealed class BrimstoneBeam : MonoBehaviour
    {
        private const float Range = 45f;
        private const float Width = 1.3f;
        private const float TickPct = 2.5f, TickKnock = 26f;
        /// <summary>
        /// Seconds the beam keeps firing after the latest Fire call.
        /// </summary>
        private const float Keep = 0.6f;
        private const int Points = 22;
        private static readonly Color Blood = new Color(0.95f, 0.1f, 0.12f);
        private Player owner;
        private CharacterData data;
        private Gun gun;
        private float until;
        private float nextTick;
        private float spark;
        private float nextSound;
        /// <summary>
        /// Fade level from 0 to 1 that scales widths; below 0.01 the beam is hidden.
        /// </summary>
        private float envelope;
        private float age;
        private float healAcc, healAt;
        /// <summary>
        /// A single throttle time shared by all enemies.
        /// </summary>
        private float eventAt;
        private float power = 1f;
        private LineRenderer outer, mid, core;
        private bool on;

        /// <summary>One volley's worth of beam from the shooter (f[0] = power multiplier).</summary>
        public static void Fire(Player actor, float[] f)
        {
            if (actor == null) return;
            var b = actor.GetComponent<BrimstoneBeam>();
            // One beam component per player is reused. On later calls only power and until change,
            // so back-to-back volleys extend one beam.
            if (b == null)
            {
                b = actor.gameObject.AddComponent<BrimstoneBeam>();
                b.owner = actor;
                b.data = actor.GetComponent<CharacterData>();
                b.gun = actor.GetComponentInChildren<Gun>();
            }
            b.power = f.Length > 0 ? f[0] : 1f;
            // For example, volleys at 0.0 s and 0.4 s keep the beam firing until 1.0 s.
            b.until = Time.time + Keep;
        }

        private LineRenderer MakeLine(Color color, int order)
        {
            var go = new GameObject("mm_beam_line");
            go.transform.SetParent(transform, false);
            var lr = go.AddComponent<LineRenderer>();
            lr.material = BeamMat.Get();
            lr.useWorldSpace = true;
            lr.positionCount = Points;
            lr.numCapVertices = 6;
            lr.startColor = color;
            lr.endColor = color;
            lr.sortingOrder = order;
            return lr;
        }

        private Vector3 Muzzle()
        {
            return gun != null ? gun.transform.position : owner.transform.position;
        }

        private Vector2 Aim()
        {
            var a = data != null ? (Vector2)data.aimDirection : Vector2.right;
            // An aim shorter than 0.1 units is treated as pointing right, so the beam never gets a
            // zero direction.
            return a.sqrMagnitude >= 0.01f ? a.normalized : Vector2.right;
        }

        private void Update()
        {
            try { Step(); }
            catch (System.Exception e) { Guard.Report("brimstone beam", e); until = 0f; Hide(); }
        }

        private void Step()
        {
            if (owner == null || data == null || data.dead) { Hide(); until = 0f; return; }
            float dt = Time.deltaTime;
            bool firing = Time.time < until;
            // Rises at 9 per second and falls at 7 per second. From 0 it is full about 0.11 s
            // after Fire, and it fades out in about 0.14 s after until passes. During the fade the
            // beam is drawn but deals no damage.
            envelope = Mathf.MoveTowards(envelope, firing ? 1f : 0f, dt * (firing ? 9f : 7f));
            if (envelope <= 0.01f) { Hide(); return; }
            if (!on) Begin();
            age += dt;
            Vector3 from = Muzzle();
            Vector2 d = Aim();
            // The beam reaches to the first obstruction along the aim, capped at 45 units.
            float length = Mathf.Min(Range, GameApi.FreeDistance(from, d, Range));
            Vector3 end = from + (Vector3)(d * length);
            // Swings between 0.74 and 1.26. It widens the outer and mid layers but not the core.
            float flicker = 1f + 0.18f * Mathf.Sin(age * 38f) + 0.08f * Mathf.Sin(age * 91f);
            // The aim rotated 90° counter-clockwise; Shape offsets points along it to make the
            // wobble.
            Vector2 n = new Vector2(-d.y, d.x);
            if (outer != null)
            {
                Shape(outer, from, end, n, 2.6f * envelope * flicker, 0.55f, 1.3f);
                Shape(mid, from, end, n, 1.5f * envelope * flicker, 0.3f, 1.6f);
                Shape(core, from, end, n, 0.55f * envelope, 0.07f, 2f);
            }
            else Visuals.Vfx.Beam(from, end, new Color(1f, 0.3f, 0.25f, 0.9f), 1.5f * envelope, 0.05f);
            spark -= dt;
            // Runs every 0.04 s. While Vfx is off, nothing spawns and the timer stays expired.
            if (spark <= 0f && !Visuals.Vfx.Off)
            {
                spark = 0.04f;
                Visuals.Vfx.Burst(end, Visuals.Kind.Star, new Color(1f, 0.6f, 0.4f), 2, 9f, 0.35f, 0.5f, 10f);
                Visuals.Vfx.Burst(end, Visuals.Kind.Flame, Color.white, 1, 4f, 0.35f, 1.1f, -2f);
                Visuals.Vfx.Burst(from + (Vector3)(d * Random.Range(0f, length)), Visuals.Kind.Dot, Blood, 1, 3f, 0.3f, 0.35f, 0f);
                Visuals.Vfx.Burst(from, Visuals.Kind.Drop, Blood, 1, 6f, 0.3f, 0.45f, 4f);
            }
            nextSound -= dt;
            if (nextSound <= 0f)
            {
                // Begin zeroes nextSound, so a new beam plays its sound in its first frame.
                nextSound = 0.9f;
                Visuals.Sfx.Cue("brimstone_beam", from, 0.7f, 1f);
            }
            if (Time.frameCount % 3 == 0) Visuals.ShakeFx.Kick(0.1f, 0.1f);
            // Damage runs only while firing and only on the owner's client; other clients just
            // draw.
            if (firing && GameApi.IsMine(owner))
            {
                nextTick -= dt;
                if (nextTick <= 0f)
                {
                    // With power 1, each 0.1 s tick deals 2.5%, which is 25% per second to each
                    // enemy touched.
                    nextTick = 0.1f;
                    foreach (Player e in GameApi.Players())
                    {
                        if (!GameApi.IsEnemy(owner, e)) continue;
                        // The reach is 0.65 + 1.075 = 1.725 units from the muzzle-to-end segment.
                        if (GameApi.DistToSegment(e.transform.position, from, end) <= Width * 0.5f + 1.075f)
                        {
                            GameApi.DamagePct(e, TickPct * power, d, owner);
                            Net.Knock(e, d * TickKnock, owner);
                            // For example, power 1 with lifeSteal 0.2 adds 0.5 per enemy per tick.
                            healAcc += TickPct * power * Mathf.Clamp01(data.stats.lifeSteal);
                            // Sends at most one hit event every 0.35 s, however many enemies are
                            // hit.
                            if (Time.time >= eventAt)
                            {
                                eventAt = Time.time + 0.35f;
                                Combat.RaiseBeamHit(owner, e, d);
                            }
                        }
                    }
                    // healAcc keeps growing while it waits, so one heal can cover several ticks.
                    if (healAcc > 0.4f && Time.time >= healAt)
                    {
                        healAt = Time.time + 0.5f; // at most one heal every 0.5s, not per tick
                        GameApi.HealPct(owner, healAcc);
                        healAcc = 0f;
                    }
                }
            }
        }

        private void Begin()
        {
            on = true;
            age = 0f;
            // The lines are built on the first start and reused afterwards.
            if (outer == null)
            {
                outer = MakeLine(new Color(Blood.r, Blood.g * 0.8f, Blood.b, 0.55f), 301);
                mid = MakeLine(new Color(1f, 0.28f, 0.22f, 0.9f), 302);
                core = MakeLine(new Color(1f, 0.92f, 0.88f, 1f), 303);
            }
            // The burst, ring and shake below play each time the beam starts from hidden.
            outer.enabled = mid.enabled = core.enabled = true;
            Vector3 from = Muzzle();
            Visuals.Vfx.Burst(from, Visuals.Kind.Drop, Blood, 14, 10f, 0.5f, 0.7f, 6f);
            Visuals.Vfx.Ring(from, Blood, 5f, 0.35f);
            Visuals.ShakeFx.Kick(0.3f, 0.4f);
            nextSound = 0f;
        }

        private void Hide()
        {
            // The on flag makes the lines get disabled once per beam.
            if (!on) return;
            on = false;
            if (outer != null) outer.enabled = mid.enabled = core.enabled = false;
        }

        /// <summary>Lays the line along the segment with a sine wobble that fades toward both ends;
        /// `freq` scales the sine cycles along the beam, `wobble` is the peak normal offset in world
        /// units, `width` the line thickness.</summary>
        private static void Shape(LineRenderer lr, Vector3 from, Vector3 end, Vector2 normal, float width, float wobble, float freq)
        {
            // A floor of 0.01 keeps the line from collapsing while the envelope is small.
            lr.widthMultiplier = Mathf.Max(0.01f, width);
            float t = Time.time;
            for (int i = 0; i < Points; i++)
            {
                float u = i / (float)(Points - 1);
                // fall is 0 at both ends and 1 in the middle. The factor 0.2 + 0.8·fall leaves 20%
                // wobble at the ends; at u = 0.25, fall ≈ 0.71 and the factor ≈ 0.77.
                float fall = Mathf.Sin(u * Mathf.PI);
                float amp = (Mathf.Sin(u * 14f * freq - t * 40f) * 0.6f + Mathf.Sin(u * 31f + t * 63f) * 0.4f)
                            * wobble * (0.2f + 0.8f * fall);
                Vector3 p = Vector3.Lerp(from, end, u) + (Vector3)(normal * amp);
                p.z = 0f;
                lr.SetPosition(i, p);
            }
        }
    }
}
