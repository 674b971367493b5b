/*
 * Drives one fly each frame: it orbits its owner on a wobbling ellipse, re-checks the nearest
 * enemy every quarter second, and darts at it when that enemy is within bite reach of the owner
 * and the bite cooldown has run out. After moving, it removes nearby enemy bullets, and the third
 * one removed pops the fly. Dismiss is the single exit: it ignores repeat calls, optionally plays
 * a death burst, reports to the owning BasementEffect and destroys the GameObject. Create sets
 * owner, pipeline, home and orbit phase on the new component.
 */
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// <summary>One attack-fly. Circles the player, eats bullets and bites anyone close.</summary>
    public sealed class FlyActor : MonoBehaviour
    {
        /// <summary>
        /// Compared against the enemy's 2D distance from the owner, not from the fly.
        /// </summary>
        private const float BiteReach = 7f;

        private Player owner;
        private ShotPipeline pipeline;
        private BasementEffect home;
        private int index;
        private int hits;
        private float angle;
        private float phase;
        private float biteReady;
        private float scan;
        private float flap;
        private Player target;
        private bool darting;
        private bool gone;

        public static FlyActor Create(Player owner, ShotPipeline pipeline, BasementEffect home,
            int index, int total)
        {
            // The raw index is used as an angle in radians, so flies start at different points on
            // a 2-unit circle, 1.2 units above the owner.
            var at = owner.transform.position + new Vector3(Mathf.Cos(index) * 2f, 1.2f, 0f);
            var go = Vfx.Spawn(at, Kind.Fly, Color.white, 0.9f, 265);
            var f = go.AddComponent<FlyActor>();
            f.owner = owner;
            f.pipeline = pipeline;
            f.home = home;
            f.index = index;
            // Spreads flies evenly around the orbit: with total 4, index 1 sits a quarter turn
            // (π/2) ahead of index 0; Max keeps a total of 0 from dividing by zero.
            f.phase = index * Mathf.PI * 2f / Mathf.Max(1, total);
            Vfx.Burst(at, Kind.Puff, new Color(0.15f, 0.12f, 0.12f, 0.8f), 4, 3f, 0.5f, 0.9f, 0f);
            return f;
        }

        private void Update()
        {
            if (gone) return;
            // An exception is reported and the fly is dismissed without the pop burst, so one
            // fault removes this fly instead of repeating every frame.
            try { Step(); }
            catch (System.Exception e)
            {
                Guard.Report("fly", e);
                Dismiss(false);
            }
        }

        private void Step()
        {
            // Dismiss still calls home.Died here, so a respawn is queued.
            if (owner == null) { Dismiss(false); return; }

            float dt = Time.deltaTime;
            angle += (darting ? 2f : 2.6f) * dt;
            flap += dt * 45f;
            // Y scale swings between 0.75 and 1.25 times 0.45 to show wing flaps.
            transform.localScale = new Vector3(0.45f, 0.45f * (1f + 0.25f * Mathf.Sin(flap)), 1f);

            Vector3 center = owner.transform.position;
            Vector3 pos = transform.position;

            scan -= dt;
            biteReady -= dt;
            // Lookups and the decision to dart happen only on these quarter-second scans, while
            // biteReady counts down every frame.
            if (scan <= 0f)
            {
                scan = 0.25f;
                target = GameApi.NearestEnemy(owner, center);
                // An enemy 6 units from the owner starts a dart; one 7 or more units away does
                // not.
                darting = target != null && biteReady <= 0f &&
                          ((Vector2)(target.transform.position - center)).magnitude < BiteReach;
            }

            if (darting && target != null)
            {
                Vector3 to = target.transform.position;
                transform.position = Vector3.MoveTowards(pos, to, 16f * dt);
                // Coming within 0.9 units counts as a bite, which starts a 1.2-second cooldown and
                // sends the fly back to orbiting.
                if ((transform.position - to).magnitude < 0.9f)
                {
                    biteReady = 1.2f;
                    darting = false;
                    Vfx.Burst(to, Kind.Drop, Blood, 5, 6f, 0.4f, 0.5f, 6f);
                    // Every instance shows the blood burst, but damage is applied only where
                    // GameApi.IsMine holds for the owner, with direction from the fly's position
                    // before this move to the target.
                    if (GameApi.IsMine(owner))
                        GameApi.DamagePct(target, 5f, (Vector2)(to - pos), owner);
                }
            }
            else
            {
                // The radius wobbles between 1.9 and 2.5, and the index offsets each fly's wobble.
                float r = 2.2f + 0.3f * Mathf.Sin(angle * 2.3f + index);
                var want = center + new Vector3(
                    Mathf.Cos(angle + phase), Mathf.Sin(angle + phase) * 0.8f + 0.3f, 0f) * r;
                // Frame-rate-independent smoothing: each frame closes 1 − e^(−9·dt) of the gap,
                // about 14% at 60 fps.
                transform.position = Vector3.Lerp(pos,
                    want, 1f - Mathf.Exp(-9f * dt));
            }

            Absorb();
        }

        /// <summary>The guard part: eat enemy bullets that pass close.</summary>
        private void Absorb()
        {
            foreach (var b in GameApi.Bullets())
            {
                if (b == null) continue;
                // The squared distance is compared with 0.9, so bullets within about 0.95 units
                // are eaten.
                if (((Vector2)(b.transform.position - transform.position)).sqrMagnitude > 0.9f) continue;
                // Bullets that GameApi.IsFriendlyBullet accepts for the owner and pipeline pass
                // through.
                if (GameApi.IsFriendlyBullet(b, owner, pipeline)) continue;

                Vfx.Burst(b.transform.position, Kind.Drop, Blood, 3, 4f, 0.3f, 0.4f, 5f);
                GameApi.RemoveBullet(b);
                // Returning stops the loop once this fly has been dismissed and its object
                // destroyed.
                if (++hits >= 3) { Dismiss(true); return; }
            }
        }

        public void Dismiss(bool pop)
        {
            // Makes repeat calls harmless, so home.Died runs at most once per fly.
            if (gone) return;
            gone = true;
            if (pop)
            {
                Vfx.Burst(transform.position, Kind.Puff,
                    new Color(0.15f, 0.12f, 0.12f, 0.9f), 5, 3f, 0.5f, 1f, 0f);
                Vfx.Burst(transform.position, Kind.Drop, Blood, 5, 5f, 0.4f, 0.6f, 5f);
            }
            if (home != null) home.Died(this);
            Destroy(gameObject);
        }

        private static readonly Color Blood = new Color(0.8f, 0.1f, 0.1f);
    }
}
