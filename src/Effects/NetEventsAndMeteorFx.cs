/*
 * Links network events to the effects they start, and plays waves of falling objects.
 * NetEvents.Init registers one handler per event id, and each handler unpacks the event's float
 * string and calls an effect. MeteorFx.Launch and LaunchLine build a list made of the style index
 * followed by five values per rock (start x, start y, target x, target y, delay) and send it as a
 * meteor event. SpawnWave unpacks that list into one MeteorFx per rock. Each rock shows a
 * telegraph at its target, waits out its delay and flies straight at its style's speed. On arrival
 * it explodes, deals blast damage and, for the toxic style, poisons nearby enemies.
 */
using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    internal static class NetEvents
    {
        public static void Init()
        {
            Net.Register(Net.EvMeteors, (actor, target, seed, data) => MeteorFx.SpawnWave(actor, data));
            Net.Register(Net.EvStrike, (actor, target, seed, data) =>
            {
                float[] v = Net.Split(data);
                // Missing fields fall back to 0, and the mode index is clamped to 0..3 so any
                // value picks a valid mode.
                StrikeFx.Create(actor, target, (StrikeFx.Mode)(v.Length > 0 ? Mathf.Clamp((int)v[0], 0, 3) : 0),
                    v.Length > 1 ? v[1] : 0f, v.Length > 2 ? (int)v[2] : 0);
            });
            Net.Register(Net.EvBomb, (actor, target, seed, data) =>
            {
                float[] v = Net.Split(data);
                // No bomb is attached without a target, and the first value defaults to 3 when
                // absent.
                if (target != null) BombFx.Attach(actor, target, v.Length > 0 ? v[0] : 3f);
            });
            Net.Register(Net.EvDucks, (actor, target, seed, data) => DuckRampageEffect.Spawn(actor, target, seed, Net.Split(data)));
            Net.Register(Net.EvCard, (actor, target, seed, data) => CardActions.Run(seed, actor, target, Net.Split(data)));
            Net.Register(Net.EvBrimstone, (actor, target, seed, data) => BrimstoneBeam.Fire(actor, Net.Split(data)));
        }
    }

    // One telegraphed falling meteor, hailstone, bomb or toxic drop. A wave's
    // start points, targets and delays travel in one packed list, so every
    // client draws the same wave.
    public sealed class MeteorFx : MonoBehaviour
    {
        /// <summary>
        /// Floats per rock in the packed list, after the leading style index.
        /// </summary>
        private const int Spec = 5;
        /// <summary>
        /// Per-style settings. Radius sizes the explosion, telegraph and blast, Pct and Knock feed
        /// Combat.Blast, and Power sets the explosion visual and impact volume. Poison adds poison
        /// on impact, and Cue is the wave's sound.
        /// </summary>
        private struct Style
        {
            public Kind Kind;
            public Color Tint;
            public float Size;
            public float Speed;
            public float Radius;
            public float Pct;
            public float Knock;
            public float Power;
            public bool Poison;
            public string Cue;
        }

        /// <summary>
        /// Indexed by the style number sent in the wave: 0 meteor, 1 hail, 2 bomb, 3 toxic drop.
        /// Launch, LaunchLine, Step and Impact test these indexes directly.
        /// </summary>
        private static readonly Style[] Styles =
        {
            new Style { Kind = Kind.Meteor, Tint = Color.white, Size = 2.6f, Speed = 30f, Radius = 3.9f, Pct = Tuning.MeteorPct, Knock = 17f, Power = 1.3f, Cue = "sky_is_falling" },
            new Style { Kind = Kind.Dot, Tint = new Color(0.8f, 0.95f, 1f), Size = 1.1f, Speed = 34f, Radius = 1.9f, Pct = 5f, Knock = 7f, Power = 0.5f, Cue = "hailstorm" },
            new Style { Kind = Kind.Bomb, Tint = Color.white, Size = 1.9f, Speed = 26f, Radius = 2.9f, Pct = 11f, Knock = 13f, Power = 0.9f, Cue = "air_strike" },
            new Style { Kind = Kind.Drop, Tint = new Color(0.55f, 1f, 0.3f), Size = 1.7f, Speed = 24f, Radius = 2.3f, Pct = 3f, Knock = 3f, Power = 0.6f, Poison = true, Cue = "toxic_rain" },
        };

        private Player owner;
        private Vector3 start;
        private Vector3 target;
        private float delay;
        private float age;
        /// <summary>
        /// Countdown to the next trail puff.
        /// </summary>
        private float trail;
        private bool flying;
        /// <summary>
        /// Set once the rock has landed or failed, so Step does nothing more.
        /// </summary>
        private bool done;
        private int style;
        private GameObject body;
        private GameObject warn;

        public static void SpawnWave(Player owner, string data)
        {
            float[] v = Net.Split(data);
            // Needs the style plus at least one full rock.
            if (v.Length < Spec + 1) return;
            int style = Mathf.Clamp((int)v[0], 0, Styles.Length - 1);
            // Leftover values that do not fill a rock are ignored: 13 values give (13 − 1) / 5 = 2
            // rocks.
            int count = (v.Length - 1) / Spec;
            for (int i = 0; i < count; i++)
                Create(owner, style, new Vector3(v[1 + i * Spec], v[2 + i * Spec], 0f),
                    new Vector3(v[3 + i * Spec], v[4 + i * Spec], 0f), v[5 + i * Spec]);
            // One cue for the whole wave rather than one for each rock.
            if (count > 0 && !Vfx.Off) Sfx.Cue(Styles[style].Cue, null, 0.45f, 1f);
        }

        // Most rocks are aimed at enemies and lead their movement. Every third
        // rock lands at a random spot in view.
        public static void Launch(Player owner, int count, int seed, int style = 0)
        {
            Rect view = GameApi.ViewRect();
            System.Random rng = Rand.Make(seed);

            // Sky synergy adds up to three more rocks.
            count += Mathf.Min(Synergy.Extra(owner, Theme.Sky), 3);
            List<Player> enemies = new List<Player>();
            foreach (Player p in GameApi.Players()) if (GameApi.IsEnemy(owner, p)) enemies.Add(p);

            List<float> v = new List<float> { style };
            for (int i = 0; i < count; i++)
            {
                float x, ground;
                // In each group of three, the first two rocks aim at enemies and the third lands
                // at random. With no enemies, every rock lands at random.
                if (enemies.Count > 0 && i % 3 != 2)
                {
                    // Enemies are taken in turn, so aimed rocks spread over all of them.
                    Player target = enemies[i % enemies.Count];
                    Vector3 at = target.transform.position;
                    Vector2 vel = GameApi.VelocityOf(target);
                    // Leads the target by 0.7 times its horizontal speed, capped at 14, so the
                    // lead is at most 9.8 units, plus up to 1.2 units of jitter either way.
                    x = at.x + Mathf.Clamp(vel.x, -14f, 14f) * 0.7f + ((float)rng.NextDouble() - 0.5f) * 2.4f;
                    // Ground is searched from just above the target, and the landing point never
                    // sits more than 0.4 below the target.
                    ground = Mathf.Max(GameApi.GroundY(new Vector2(x, at.y + 0.6f), 40f), at.y - 0.4f);
                }
                else
                {
                    // Random spots stay 2 units inside the view edges.
                    x = Mathf.Lerp(view.xMin + 2f, view.xMax - 2f, (float)rng.NextDouble());
                    ground = GameApi.GroundY(new Vector2(x, view.yMax), 80f);
                }
                // Starts up to 6 units to either side of the landing x and 3 units above the view,
                // so rocks fall at a slant.
                float start = x + ((float)rng.NextDouble() - 0.5f) * 12f;
                // Hail falls in quicker succession. Example: rock 3 of a meteor wave waits 0.42 to
                // 0.54 s, and of a hail wave 0.18 to 0.30 s.
                float delay = i * (style == 1 ? 0.06f : 0.14f) + (float)rng.NextDouble() * 0.12f;
                v.Add(start); v.Add(view.yMax + 3f); v.Add(x); v.Add(ground); v.Add(delay);
            }
            Net.Event(Net.EvMeteors, owner, null, seed, Net.Join(v.ToArray()));
        }

        // A row of bombs centred on one enemy. They fall straight down, one
        // after another.
        public static void LaunchLine(Player owner, Player enemy, int seed, int count)
        {
            if (enemy == null) return;
            Rect view = GameApi.ViewRect();
            // Style 2, the bomb.
            List<float> v = new List<float> { 2 };
            Vector3 at = enemy.transform.position;
            for (int i = 0; i < count; i++)
            {
                // Centres the row on the enemy, 2.6 units apart: three bombs land at −2.6, 0 and
                // +2.6. Start x equals landing x, so each falls straight down, 0.2 s after the one
                // before.
                float x = at.x + (i - (count - 1) / 2f) * 2.6f;
                float ground = GameApi.GroundY(new Vector2(x, at.y + 0.8f), 40f);
                v.Add(x); v.Add(view.yMax + 3f); v.Add(x); v.Add(ground); v.Add(i * 0.2f);
            }
            Net.Event(Net.EvMeteors, owner, enemy, seed, Net.Join(v.ToArray()));
        }

        private static void Create(Player owner, int style, Vector3 start, Vector3 target, float delay)
        {
            Style s = Styles[style];
            // Placed at the start point, and Step moves this object.
            GameObject go = new GameObject("mm_meteor") { transform = { position = start } };
            MeteorFx m = go.AddComponent<MeteorFx>();
            m.owner = owner; m.style = style; m.start = start; m.target = target; m.delay = delay;
            float flight = Vector3.Distance(start, target);
            // The warning is 1.7 times the blast radius and lasts until impact plus 0.05 s.
            // Example: a meteor flying 30 units at speed 30 after a 0.2 s delay shows it for 1.25
            // s.
            m.warn = Vfx.Telegraph(target + Vector3.up * 0.2f, new Color(1f, 0.3f, 0.2f, 0.9f), s.Radius * 1.7f, delay + flight / s.Speed + 0.05f);
        }

        private void Update()
        {
            // A failing rock is reported and removed, so it does not throw again every frame.
            try { Step(); }
            catch (Exception e) { Guard.Report("meteor", e); Kill(); }
        }

        private void Step()
        {
            if (done) return;
            Style s = Styles[style];
            float dt = Time.deltaTime;
            age += dt;

            if (!flying)
            {
                // Nothing is drawn until the delay runs out.
                if (age < delay) return;
                flying = true;
                body = Vfx.Spawn(start, s.Kind, s.Tint, s.Size, 290);
                // Parented so the rock moves with this object and goes with it.
                if (body != null) body.transform.SetParent(transform, true);
                // Only meteors get the falling sound, pitched between 0.9 and 1.2.
                if (style == 0) Sfx.PlayAt(Snd.MeteorFall, target, 0.45f, 0.9f + UnityEngine.Random.value * 0.3f);
            }

            Vector3 to = target - transform.position;
            float d = to.magnitude;
            float move = s.Speed * dt;
            // Lands when the target is within this frame's step plus 0.05, so the rock never
            // overshoots and impact happens exactly at the target.
            if (d <= move + 0.05f) { Impact(target); return; }

            to /= d;
            Vector3 at = transform.position + to * move;
            transform.position = at;
            // Turns the body along its path, plus 90 degrees.
            if (body != null) body.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg + 90f);

            trail -= dt;
            if (trail <= 0f && !Vfx.Off)
            {
                // Hail leaves a trail puff every 0.05 s, the other styles every 0.02 s.
                trail = style == 1 ? 0.05f : 0.02f;
                // Meteors and bombs leave a warm flame, and the others a faded copy of their own
                // tint. The size is scaled so a meteor's trail is 1.7 and smaller rocks get
                // smaller trails.
                Vfx.Spawn(at, Kind.Flame, style == 0 || style == 2 ? new Color(1f, 0.8f, 0.5f, 0.85f) : new Color(s.Tint.r, s.Tint.g, s.Tint.b, 0.6f), 1.7f * s.Size / 2.6f, 285)
                    .AddComponent<Particle>().Init(Vector2.zero, 0f, 0.35f, 0.1f, 0f);
                // Meteors also leave rising smoke.
                if (style == 0)
                    Vfx.Spawn(at, Kind.Puff, new Color(0.3f, 0.28f, 0.28f, 0.5f), 1.4f, 283).AddComponent<Particle>().Init(new Vector2(0f, 1f), 0f, 0.6f, 2.2f, 0f);
            }
        }

        private void Impact(Vector3 at)
        {
            // Marked done first, so no later Step can impact a second time.
            done = true;
            Style s = Styles[style];
            Vfx.Explosion(at, s.Radius * 0.9f, s.Power, false);
            if (style == 0)
            {
                Sfx.MeteorImpact(at);
                Vfx.Burst(at, Kind.Dot, new Color(0.3f, 0.25f, 0.2f), 10, 11f, 1f, 0.7f, 18f);
            }
            else Sfx.PlayAt(Snd.Impact, at, 0.25f * s.Power + 0.15f, 1.2f + 0.2f * UnityEngine.Random.value);
            // Toxic drops scale with Sky synergy only, and the other styles with both Sky and
            // Explosive.
            float reach = style == 3 ? Synergy.Mult(owner, Theme.Sky) : Synergy.Mult(owner, Theme.Sky, Theme.Explosive);
            // Radius grows with the square root of reach, while damage grows with reach itself:
            // reach 4 doubles the radius and quadruples the damage.
            Combat.Blast(owner, at, s.Radius * Mathf.Sqrt(reach), s.Pct * reach, s.Knock, 0.55f);
            // Only the owner's client applies poison, to enemies whose body edge is within the
            // unscaled style radius. The dose is 8 × reach percent over 3 s.
            if (s.Poison && GameApi.IsMine(owner))
                foreach (Player p in GameApi.Players())
                    if (GameApi.IsEnemy(owner, p) && Vector2.Distance(p.transform.position, at) - Tuning.BodyRadius <= s.Radius)
                        PoisonDot.Apply(owner, p, 8f * reach, 3f);
            // Kill also removes the body, since it is a child of this object.
            Kill();
        }

        private void Kill()
        {
            done = true;
            // Removes the telegraph early when a rock dies before its timer ends.
            if (warn != null) Destroy(warn);
            Destroy(gameObject);
        }
    }
}
