using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Echo Chamber: each volley is recorded; after a delay it replays along the same path as a pale duplicate.
    public sealed class EchoEffect : MayhemEffect
    {
        private readonly List<PathRecorder> volley = new List<PathRecorder>();

        protected override void Begin()
        {
            Pipeline.Modify += Mod;
            Pipeline.AfterVolley += OnVolley;
        }

        protected override void End()
        {
            if (Pipeline == null) return;
            Pipeline.Modify -= Mod;
            Pipeline.AfterVolley -= OnVolley;
        }

        protected override void OnRoundReset() { volley.Clear(); }

        private void Mod(ShotContext c)
        {
            // Starting fresh on each first shot drops any recorders left over from a volley that
            // never reached OnVolley.
            if (c.FirstInVolley) volley.Clear();
            volley.Add(PathRecorder.Attach(c.Bullet));
        }

        private void OnVolley()
        {
            if (Dead || volley.Count == 0) return;
            // At most three echoes per bullet, starting 0.35 s, 0.7 s and 1.05 s after the
            // original.
            int copies = Mathf.Min(Stacks, 3);
            foreach (PathRecorder rec in volley)
            {
                if (rec == null) continue;
                for (int i = 1; i <= copies; i++) EchoReplay.Create(Owner, rec, 0.35f * i);
            }
            volley.Clear();
        }

        private static readonly Color Cyan = new Color(0.55f, 1f, 1f, 1f);
    }

    /// <summary>
    /// T and P are parallel lists: sample times in seconds since Start, and positions. Times only
    /// grow.
    /// </summary>
    public sealed class PathData
    {
        public readonly List<float> T = new List<float>();
        public readonly List<Vector2> P = new List<Vector2>();
        public float Start;
        public float Damage = 20f;
        public bool Ended;
        public Sprite Sprite;
        public Color Color = Color.white;
        public Vector3 Scale = Vector3.one;
        public bool Zap;
        public float Spin;

        /// <summary>
        /// Time of the last sample. This can still grow while Ended is false.
        /// </summary>
        public float Duration { get { return T.Count == 0 ? 0f : T[T.Count - 1]; } }

        /// <summary>
        /// Binary search over the sorted times, then a linear blend. Times outside the range clamp
        /// to the first or last point.
        /// </summary>
        public Vector2 At(float t)
        {
            if (P.Count == 0) return Vector2.zero;
            if (t <= T[0]) return P[0];
            if (t >= T[T.Count - 1]) return P[P.Count - 1];
            int lo = 0, hi = T.Count - 1;
            while (hi - lo > 1)
            {
                int m = (lo + hi) / 2;
                if (T[m] <= t) lo = m; else hi = m;
            }
            // The final sample added on destroy can share a time with the previous one, and the
            // guard keeps that from dividing by zero.
            float k = (t - T[lo]) / Mathf.Max(0.0001f, T[hi] - T[lo]);
            return Vector2.Lerp(P[lo], P[hi], k);
        }
    }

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
            // Recording stops after 9 s to cap memory and replay length.
            if (t > 9f) { Data.Ended = true; return; }
            // Damage, look and zap state are read once, on the first recorded frame.
            if (Data.T.Count == 0)
            {
                ProjectileHit hit = GetComponentInChildren<ProjectileHit>();
                if (hit != null) Data.Damage = hit.damage;
                SpriteRenderer sr = FirstVisible();
                if (sr != null) { Data.Sprite = sr.sprite; Data.Color = sr.color; Data.Scale = sr.transform.lossyScale; }
                Data.Zap = GetComponent<ZapMark>() != null;
            }
            Data.T.Add(t);
            Data.P.Add(transform.position);
        }

        // The sprite sits on a child of nearly every gun's bullet, so read through it rather than the root.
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
            // Appends the point where the bullet vanished, so the replay ends at that spot.
            Data.T.Add(Time.time - Data.Start);
            Data.P.Add(transform.position);
        }
    }

    // Live copy: runs the recorded path in world time and damages the first hostile it passes through.
    public sealed class EchoReplay : MonoBehaviour
    {
        private Player owner;
        private PathData path;
        private float delay, spawned;
        private bool started;
        private Vector2 last;
        private SpriteRenderer sr;
        private GameObject body;

        public static void Create(Player owner, PathRecorder rec, float delay)
        {
            EchoReplay g = new GameObject("mm_echo").AddComponent<EchoReplay>();
            g.owner = owner; g.path = rec.Data; g.delay = delay; g.spawned = Time.time;
        }

        private void Update()
        {
            try { Step(); }
            catch (Exception e) { Guard.Report("echo", e); Destroy(gameObject); }
        }

        private void Step()
        {
            // Times are measured from the bullet's own start, so the echo keeps the same pacing,
            // just delay seconds later.
            float t = Time.time - path.Start - delay;
            if (t < 0f || path.T.Count == 0) return;
            if (!started)
            {
                started = true;
                last = path.At(0f);
                transform.position = last;
                body = new GameObject("mm_echo_body");
                body.transform.SetParent(transform, false);
                sr = body.AddComponent<SpriteRenderer>();
                sr.sprite = path.Sprite;
                // Mixes 65% of the bullet's color with 35% pale cyan at alpha 0.75, so pure red
                // becomes about (0.84, 0.35, 0.35). A bullet with no sprite gets an invisible
                // body.
                sr.color = path.Sprite != null ? new Color(0.65f * path.Color.r + 0.35f * 0.55f, 0.65f * path.Color.g + 0.35f, 0.65f * path.Color.b + 0.35f, 0.75f) : Color.clear;
                sr.sortingOrder = 279;
                // A zero scale would hide the sprite, so it falls back to one.
                body.transform.localScale = path.Scale == Vector3.zero ? Vector3.one : path.Scale;
                Vfx.Ring(last, new Color(0.55f, 1f, 1f, 0.8f), 2f, 0.25f);
                Sfx.Cue("echo_chamber", last, 0.35f, 1f + 0.1f * delay);
                if (path.Zap) ZapBolt.Attach(gameObject, transform, false, 0.7f);
            }
            // If the path is still recording and the echo catches up, At holds it at the last
            // point until the bullet ends.
            if (t >= path.Duration && path.Ended)
            {
                Vfx.Burst(transform.position, Kind.Star, new Color(0.55f, 1f, 1f), 4, 5f, 0.3f, 0.5f);
                Destroy(gameObject);
                return;
            }
            Vector2 cur = path.At(t);
            Vector2 delta = cur - last;
            transform.position = cur;
            if (delta.sqrMagnitude > 0.0001f && body != null)
                body.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);

            // Damage is applied only where this check passes, so one hit is not dealt on every
            // client.
            if (GameApi.IsMine(owner))
            {
                foreach (Player p in GameApi.Players())
                {
                    // Sweeping from last to cur catches players that a fast segment would
                    // otherwise jump past.
                    if (!GameApi.IsEnemy(owner, p) || !Combat.Sweep(last, cur, p, 0.35f)) continue;
                    // The echo deals 80% of the recorded damage and is used up on its first hit.
                    GameApi.DamagePlayer(p, path.Damage * 0.8f, cur - last, owner);
                    Net.Knock(p, (cur - last).normalized * 4f);
                    Vfx.Burst(cur, Kind.Star, new Color(0.55f, 1f, 1f), 6, 7f, 0.4f, 0.6f);
                    Destroy(gameObject);
                    return;
                }
            }
            last = cur;
        }
    }
}
