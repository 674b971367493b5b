/*
 * Spawns summoned card objects. Send packs a kind code, two players and a float list into one Net
 * event, and Run turns a kind plus its floats into a spawn call. Each kind reads the floats by
 * index and falls back to its own defaults. MmSentry and MmOrbit run on their own timers in Update
 * and destroy themselves, while MmBat is a one-shot launch whose heal rides on the bolt's hit
 * callback.
 */
using UnityEngine;

namespace MildMayhem.Effects
{
    // =============================================================================
    // Card actions - the summoned structures and beings.
    // The owner sends network event 8 with the kind and its numbers; Run does
    // the actual spawn where the event arrives.
    // =============================================================================
    internal static class CardActions
    {
        public const int Sentry = 1;
        public const int Orbit = 2;
        public const int Bat = 3;
        public const int Crate = 4;
        public const int Freddy = 5;
        public const int Monika = 6;
        public const int Miku = 7;

        // Owner's machine: tell everyone to spawn.
        public static void Send(int kind, Player owner, Player target, params float[] f)
        {
            // The floats go out as one value from Net.Join, and Run reads them back by position,
            // so order matters: Sentry takes f[0] and f[1] as x and y.
            Net.Event(Net.EvCard, owner, target, kind, Net.Join(f));
        }

        // Spawns the object for the given kind.
        public static void Run(int kind, Player actor, Player target, float[] f)
        {
            // A null actor ends the call before any kind is looked at, so nothing spawns without
            // an owner.
            if (actor == null) return;
            // A kind that matches no case does nothing.
            switch (kind)
            {
                case Orbit: MmOrbit.Create(actor); return;
                case Bat: MmBat.Launch(actor); return;
                case Monika: MmMonika.Run(actor); return;
                case Miku: MmMiku.Create(actor); return;
                case Sentry:
                    // With fewer than two numbers nothing spawns; z is pinned to 0 for the 2D
                    // plane.
                    if (f.Length >= 2) MmSentry.Create(actor, new Vector3(f[0], f[1], 0)); break;
                case Crate:
                    // The third number is optional, so f = {3, 4} spawns at (3, 4, 0) with 25.
                    if (f.Length >= 2) MmCrate.Create(actor, new Vector3(f[0], f[1], 0), f.Length > 2 ? f[2] : 25f); break;
                // This is the only kind that uses target; an empty f gives 1.
                case Freddy: MmFreddy.Create(actor, target, f.Length > 0 ? f[0] : 1f); break;
            }
        }
    }

    // ---------- Sentry ----------

    public sealed class MmSentry : MonoBehaviour
    {
        private Player owner;
        private float life = 8f;
        /// <summary>
        /// Starts at 0.3 for a quick first shot, then resets to 0.45 after each shot.
        /// </summary>
        private float fire = 0.3f;
        private Transform gun;

        public static void Create(Player owner, Vector3 pos)
        {
            GameObject go = Visuals.Vfx.Spawn(pos, Visuals.Kind.Sentry, Color.white, 1.5f, 272);
            MmSentry s = go.AddComponent<MmSentry>();
            s.owner = owner;
            s.gun = go.transform;
            Visuals.Vfx.Ring(pos, new Color(1f, 0.8f, 0.3f, 0.8f), 3f, 0.3f);
            Visuals.Sfx.Cue("sentry_gun", pos, volume: 0.5f);
        }

        private void Update()
        {
            life -= Time.deltaTime;
            // A missing owner ends the sentry with the same puff as running out of time.
            if (life <= 0f || owner == null)
            {
                Visuals.Vfx.Burst(transform.position, Visuals.Kind.Puff, new Color(0.5f, 0.5f, 0.55f, 0.7f), 5, 3f, 0.4f, 1f, 0f);
                Destroy(gameObject);
                return;
            }
            fire -= Time.deltaTime;
            if (fire > 0f) return;
            Player t = GameApi.NearestEnemy(owner, transform.position);
            // With no enemy, or one beyond 18 units, fire stays at or below zero, so the sentry
            // shoots on the first frame a target comes into range.
            if (t == null) return;
            Vector2 dir = (Vector2)(t.transform.position - transform.position);
            if (dir.magnitude > 18f) return;
            fire = 0.45f;
            Vector2 nd = dir.normalized;
            // The sign of the x scale flips the sprite to face the target while keeping its 1.5
            // size.
            transform.localScale = new Vector3(nd.x >= 0f ? 1.5f : -1.5f, 1.5f, 1f);
            Bolt.Spawn(owner, transform.position + (Vector3)(nd * 0.7f), nd * 21f, 3.5f, 1.2f,
                Visuals.Kind.Bolt, new Color(1f, 0.85f, 0.35f), 0.9f, 0f, 0.85f, -1f, 0f, 90f, true, 0f);
            Visuals.Vfx.Burst(transform.position + (Vector3)(nd * 0.7f), Visuals.Kind.Star, new Color(1f, 0.9f, 0.5f), 2, 5f, 0.2f, 0.4f, 0f);
        }
    }

    // ---------- Satellite ----------

    public sealed class MmOrbit : MonoBehaviour
    {
        private const float Life = 8f;
        private const float Radius = 2.3f;

        private Player owner;
        private float age;
        private readonly GameObject[] orbs = new GameObject[3];
        // Enemy instance id -> last hit time.
        private readonly System.Collections.Generic.Dictionary<int, float> lastHit = new System.Collections.Generic.Dictionary<int, float>();

        public static void Create(Player owner)
        {
            GameObject go = new GameObject("mm_orbit");
            MmOrbit o = go.AddComponent<MmOrbit>();
            o.owner = owner;
            for (int i = 0; i < 3; i++)
            {
                o.orbs[i] = Visuals.Vfx.Spawn(owner.transform.position, Visuals.Kind.Flame, Color.white,
                    1.5f, 275);
                if (o.orbs[i] != null) o.orbs[i].transform.SetParent(go.transform, true);
            }
            Visuals.Sfx.Cue("fire_orbit", owner.transform.position, volume: 0.5f);
        }

        private void Update()
        {
            age += Time.deltaTime;
            if (owner == null || age > Life || owner.GetComponent<CharacterData>().dead) { Destroy(gameObject); return; }
            Vector3 c = owner.transform.position;
            for (int i = 0; i < 3; i++)
            {
                // The orbs sit 2.094 rad (about 120 degrees) apart and turn 3.2 rad per second at
                // radius 2.3 around the owner's current position.
                float a = age * 3.2f + i * 2.094f;
                Vector3 p = c + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * Radius;
                if (orbs[i] != null) orbs[i].transform.position = p;
                // Orbs move on every machine, but only the owner's machine tests for hits and
                // deals damage.
                if (!GameApi.IsMine(owner)) continue;
                foreach (Player e in GameApi.Players())
                {
                    if (!GameApi.IsEnemy(owner, e)) continue;
                    if (((Vector2)(e.transform.position - p)).magnitude > 0.95f) continue;
                    int key = e.GetInstanceID();
                    float t;
                    // The cooldown is keyed only by enemy and shared by all three orbs. An enemy
                    // hit at time 2.0 can't be hit again by any orb before 2.7.
                    if (lastHit.TryGetValue(key, out t) && Time.time - t < 0.7f) continue;
                    lastHit[key] = Time.time;
                    Vector2 d = e.transform.position - p;
                    GameApi.DamagePct(e, 7f * Synergy.Mult(owner, Theme.Fire), d, owner);
                    Net.Knock(e, d.normalized * 8f, null);
                    Visuals.Vfx.Burst(p, Visuals.Kind.Flame, Color.white, 4, 5f, 0.4f, 0.8f, -1f);
                }
            }
        }
    }

    // ---------- Vampire bat ----------

    public static class MmBat
    {
        public static void Launch(Player owner)
        {
            Vector3 o = owner.transform.position + Vector3.up * 1.2f;
            Bolt b = Bolt.Spawn(owner, o, new Vector2(0f, 9f), 6f, 4.5f, Visuals.Kind.Bee,
                new Color(0.75f, 0.4f, 0.95f), 1.3f, 0f, 0.95f, -1f, 0f, 0f, true, 6f);
            Player me = owner;
            // The owner is captured in me, and the heal of 24 runs only on the owner's machine,
            // once for each player the bolt reports hitting.
            b.OnHitPlayer = delegate (Player victim) { if (GameApi.IsMine(me)) GameApi.HealPct(me, 24f); };
            Visuals.Sfx.Cue("vampire_bat", o, volume: 0.5f);
        }
    }
}
