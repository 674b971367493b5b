/*
 * Each shot of a volley gets a PathRecorder. After the volley, one delayed EchoReplay is spawned
 * per recording for each stack, up to three, 0.35 s apart. PathRecorder fills a PathData each
 * LateUpdate with time offsets and positions, and on its first sample it also stores the bullet's
 * damage, sprite and zap flag. It marks the data ended on destroy or after 9 s. EchoReplay reads
 * that same PathData while it may still be growing and interpolates with At. On the owning client
 * it sweeps enemies between frames. It dies on its first hit, or once the path has ended and been
 * replayed.
 */
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Each projectile is RECORDED while it flies and replayed later,
    // after a delay, as a damaging decoy.
    public sealed class EchoEffect : MayhemEffect
    {
        protected override void Begin() { Pipeline.Modify += Mod; Pipeline.AfterVolley += OnVolley; }
        protected override void End()
        {
            if (Pipeline == null) return;
            Pipeline.Modify -= Mod;
            Pipeline.AfterVolley -= OnVolley;
        }

        protected override void OnRoundReset() { volley.Clear(); }

        private readonly List<PathRecorder> volley = new List<PathRecorder>();

        private void Mod(ShotContext c)
        {
            // Starts a fresh list at the first shot of each volley, so recordings from an earlier
            // volley never get replayed with this one.
            if (c.FirstInVolley) volley.Clear();
            volley.Add(PathRecorder.Attach(c.Bullet));
        }

        private static readonly Color Cyan = new Color(0.55f, 1f, 1f, 1f);

        private void OnVolley()
        {
            if (Dead || volley.Count == 0) return;
            // With 2 stacks, each shot is replayed at 0.35 s and again at 0.7 s.
            int delays = Mathf.Min(Stacks, 3);
            foreach (PathRecorder rec in volley)
                if (rec != null)
                    for (int d = 1; d <= delays; d++)
                        EchoReplay.Create(Owner, rec, 0.35f * d);
            volley.Clear();
        }
    }

    public sealed class PathData
    {
        public readonly List<float> Times = new List<float>();
        public readonly List<Vector2> Positions = new List<Vector2>();
        public float Start;
        public bool Ended;
        public float Damage = 20f;
        public Sprite Sprite;
        public Color Color = Color.white;
        public Vector3 Scale = Vector3.one;
        public bool Zap;
        public float Spin;

        /// <summary>
        /// The last recorded offset, which is the flight length, because offsets are measured from
        /// Start.
        /// </summary>
        public float Duration => Times.Count == 0 ? 0f : Times[Times.Count - 1];

        /// <summary>
        /// Times and Positions must match in length, and Times must ascend. Times outside the samples
        /// clamp to the ends. Example: Times = {0, 0.1}, Positions = {(0,0), (2,0)}, t = 0.05 gives (1,0).
        /// </summary>
        public Vector2 At(float t)
        {
            if (Positions.Count == 0) return Vector2.zero;
            if (t <= Times[0]) return Positions[0];
            if (t >= Times[Times.Count - 1]) return Positions[Positions.Count - 1];
            // Binary search for the neighbouring samples lo and hi with Times[lo] <= t <
            // Times[hi]. It ends when hi = lo + 1.
            int lo = 0, hi = Times.Count - 1;
            while (hi - lo > 1)
            {
                int m = (lo + hi) / 2;
                if (Times[m] <= t) lo = m; else hi = m;
            }
            // The floor on the gap stops a division by zero when two samples share a timestamp.
            float a = (t - Times[lo]) / Mathf.Max(1e-4f, Times[hi] - Times[lo]);
            return Vector2.Lerp(Positions[lo], Positions[hi], a);
        }
    }

    // Attached to a live projectile: samples its position and appearance as it flies.
    public sealed class PathRecorder : MonoBehaviour
    {
        public PathData Data;

        public static PathRecorder Attach(GameObject bullet)
        {
            PathRecorder r = bullet.AddComponent<PathRecorder>();
            r.Data = new PathData { Start = Time.time };
            return r;
        }

        private void LateUpdate()
        {
            if (Data == null || Data.Ended) return;
            float t = Time.time - Data.Start;
            // Sampling stops after 9 s of flight, so a recorded path covers at most about that
            // long.
            if (t > 9f) { Data.Ended = true; return; }
            // Damage and appearance are read only once, on the first sample.
            if (Data.Times.Count == 0)
            {
                ProjectileHit hit = GetComponentInChildren<ProjectileHit>();
                if (hit != null) Data.Damage = hit.damage;
                SpriteRenderer sr = FirstVisible();
                if (sr != null) { Data.Sprite = sr.sprite; Data.Color = sr.color; Data.Scale = sr.transform.lossyScale; }
                Data.Zap = GetComponent<ZapMark>() != null;
            }
            Data.Times.Add(t);
            Data.Positions.Add(transform.position);
        }

        private SpriteRenderer FirstVisible()
        {
            SpriteRenderer skin = Vfx.SkinOf(transform);
            if (skin != null && skin.sprite != null) return skin;
            foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>(true))
                if (r.sprite != null) return r;
            return null;
        }

        private void OnDestroy()
        {
            if (Data == null) return;
            Data.Ended = true;
            // Adds a final sample at the point of destruction, so the replay travels all the way
            // to where the bullet ended.
            Data.Times.Add(Time.time - Data.Start);
            Data.Positions.Add(transform.position);
        }
    }

    // The decoy: retraces a path with its own hitbox and visuals, then fades out.
    public sealed class EchoReplay : MonoBehaviour
    {
        private Player owner;
        private PathData path;
        private float delay;
        private float spawned;
        private Vector2 last;
        private bool started;
        private SpriteRenderer sr;
        private GameObject body;

        public static void Create(Player owner, PathRecorder rec, float delay)
        {
            GameObject go = new GameObject("mm_echo");
            EchoReplay e = go.AddComponent<EchoReplay>();
            e.owner = owner;
            e.path = rec.Data;
            e.delay = delay;
            e.spawned = Time.time;
        }

        private void Update()
        {
            try { Step(); }
            catch (System.Exception e) { Guard.Report("echo", e); Destroy(gameObject); }
        }

        private void Step()
        {
            // Replay time on the path's own clock is the original's elapsed time minus this echo's
            // delay.
            float t = Time.time - path.Start - delay;
            if (t < 0f) return;
            // Waits while the recorder has taken no samples yet.
            if (path.Times.Count == 0) return;
            if (!started)
            {
                started = true;
                last = path.At(0f);
                transform.position = last;
                body = new GameObject("mm_echo_body");
                body.transform.SetParent(transform, false);
                sr = body.AddComponent<SpriteRenderer>();
                sr.sprite = path.Sprite;
                Color a = path.Color;
                // Each channel moves 35% toward the (0.55, 1, 1) tint at alpha 0.75, so white
                // becomes (0.8425, 1, 1). If there is no sprite, the body is fully transparent.
                sr.color = path.Sprite != null ? new Color(a.r * 0.65f + 0.1925f, a.g * 0.65f + 0.35f, a.b * 0.65f + 0.35f, 0.75f) : Color.clear;
                sr.sortingOrder = 279;
                // A zero scale falls back to one so the body stays visible.
                body.transform.localScale = path.Scale == Vector3.zero ? Vector3.one : path.Scale;
                Vfx.Ring(last, new Color(0.55f, 1f, 1f, 0.8f), 2f, 0.25f);
                Sfx.Cue("echo_chamber", last, 0.35f, 1f + 0.1f * delay);
                if (path.Zap) ZapBolt.Attach(gameObject, transform, false, 0.7f);
            }
            Vector2 p = path.At(t);
            Vector2 d = p - last;
            transform.position = p;
            // Rotates only after moving far enough to give a direction, which avoids jitter from
            // tiny steps.
            if (d.sqrMagnitude > 1e-4f && body != null)
                body.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
            // Hits are applied only where the owner is local. The sweep tests the whole segment
            // from last to p, so a fast replay cannot pass through a player between frames.
            if (GameApi.IsMine(owner))
            {
                foreach (Player v in GameApi.Players())
                    if (GameApi.IsEnemy(owner, v) && Combat.Sweep(last, p, v, 0.35f))
                    {
                        // Echo hits deal 60% of the recorded damage.
                        GameApi.DamagePlayer(v, path.Damage * 0.6f, p - last, owner);
                        Net.Knock(v, (p - last).normalized * 4f);
                        Vfx.Burst(p, Kind.Star, new Color(0.55f, 1f, 1f), 6, 7f, 0.4f, 0.6f, 0f);
                        Destroy(gameObject);
                        return;
                    }
            }
            last = p;
            // Finishes only after the original has ended and the replay has reached its last
            // sample, including the sweep up to it.
            if (t >= path.Duration && path.Ended)
            {
                Vfx.Burst(transform.position, Kind.Star, new Color(0.55f, 1f, 1f), 4, 5f, 0.3f,
                    0.5f, 0f);
                Destroy(gameObject);
            }
        }
    }
}
