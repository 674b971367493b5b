/*
 * Two block-triggered effects and the bubble object that one of them spawns. Each effect adds a
 * handler to Block.BlockAction in Begin and removes it in End. Each also gates itself with a ready
 * timestamp, which OnRoundReset zeroes so a new round starts off cooldown. Bullet Eater does all
 * its work at once: it scans the bullet list, removes nearby enemy bullets and heals by the count.
 * Time Bubble hands off to a BubbleFx component on its own GameObject, which follows the owner
 * every frame and remembers which bullets it slowed so Finish can give back their speed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>   Bullet Eater: blocking, at most every 3 seconds, eats every enemy bullet
    /// within 7 units. Each one eaten restores a slice of health, capped.          </summary>
    public sealed class BulletEaterEffect : MayhemEffect
    {
        /// <summary>
        /// Cooldown is in seconds and compared against Time.time. Radius is a full 3D distance from
        /// the owner's position.
        /// </summary>
        private const float Cooldown = 3f, Radius = 7f;
        private static readonly Color Green = new Color(0.5f, 1f, 0.55f);
        /// <summary>
        /// Time.time before which Eat returns at once; 0 means ready.
        /// </summary>
        private float ready;

        protected override void Begin()
        {
            // The block type argument is ignored, so any kind of block calls Eat. The delegate is
            // kept in a field so End can remove the same instance.
            handler = _ => Eat();
            Block.BlockAction += handler;
        }
        protected override void End()
        {
            // Both checks let End run safely when Begin never subscribed or the block is already
            // gone.
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }
        protected override void OnRoundReset() => ready = 0f;

        private System.Action<BlockTrigger.BlockTriggerType> handler;

        private void Eat()
        {
            // The next ready time is set before any work, so blocks during the cooldown return
            // early and do not extend it.
            if (Dead || Time.time < ready) return;
            ready = Time.time + Cooldown;
            Vector3 at = Owner.transform.position;
            int got = 0;
            foreach (ProjectileHit h in GameApi.Bullets())
            {
                if (h == null || GameApi.IsFriendlyBullet(h, Owner, Pipeline)) continue;
                Vector3 p = h.transform.position;
                if ((p - at).magnitude > Radius) continue;
                Visuals.Vfx.Burst(p, Visuals.Kind.Star, Green, 3, 5f, 0.3f, 0.4f);  // burst per eaten bullet
                // Every machine plays the burst and counts the bullet, but only the machine where
                // GameApi.IsMine(Owner) is true removes it.
                if (GameApi.IsMine(Owner)) GameApi.RemoveBullet(h);
                got++;
            }
            Visuals.Vfx.Ring(at, Green, Radius * 2f, 0.4f);
            Visuals.Vfx.Burst(at, Visuals.Kind.Puff, new Color(0.5f, 1f, 0.55f, 0.6f), 6, 3f, 0.4f, 1.2f);
            Visuals.Sfx.Cue("bullet_eater", at, 0.5f);
            // The ring, puff and sound play on every block that passes the cooldown, even when
            // nothing was eaten. The text and the heal need at least one bullet.
            if (got <= 0) return;
            Fx.Pop(at + Vector3.up * 1.6f, "NOM x" + got, Green);
            Visuals.Sfx.Cue("eat", at, 0.45f);
            if (!GameApi.IsOwner(Data)) return;
            // The heal is 4 per bullet times the Guard synergy multiplier, capped at 20. For
            // example, 3 bullets at multiplier 1 give 12, and 6 bullets give 24, which is capped
            // to 20. Only the machine passing IsOwner(Data) applies it.
            GameApi.HealPct(Owner, Mathf.Min(4f * got * Synergy.Mult(Owner, Theme.Guard), 20f));
        }
    }

    /// <summary>   Time Bubble: blocking, at most every 6 seconds, raises a bubble around
    /// the owner. Enemy bullets inside it move at 0.35 speed for 3s; Guard synergy makes it
    /// last longer.                                                               </summary>
    public sealed class TimeBubbleEffect : MayhemEffect
    {
        private const float Cooldown = 6f, Duration = 3f;
        private float ready;

        protected override void Begin()
        {
            handler = _ => Open();
            Block.BlockAction += handler;
        }
        protected override void End()
        {
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }
        protected override void OnRoundReset() => ready = 0f;

        private System.Action<BlockTrigger.BlockTriggerType> handler;

        private void Open()
        {
            if (Dead || Time.time < ready) return;
            ready = Time.time + Cooldown;
            // The bubble lasts 3 s plus 0.5 s per Guard Extra, so an Extra of 2 gives 4 s.
            // BubbleFx counts that life down itself.
            BubbleFx.Create(Owner, Pipeline, Duration + 0.5f * Synergy.Extra(Owner, Theme.Guard));
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "SLOW", new Color(0.6f, 0.8f, 1f));
            Visuals.Sfx.Cue("time_bubble", Owner.transform.position, 0.5f);
        }
    }

    /// <summary>   The slow-mo bubble itself. It follows the owner, slows enemy bullets that
    /// enter it and gives them their speed back when they leave or the bubble ends. </summary>
    public sealed class BubbleFx : MonoBehaviour
    {
        private Player owner;
        private ShotPipeline pipeline;
        private float life, age, tick;
        private GameObject ring, fill;
        private const float Radius = 6.5f, Slow = 0.35f;
        private static readonly Color Blue = new Color(0.55f, 0.8f, 1f, 0.9f);
        /// <summary>
        /// Bullets this bubble has slowed. Only the presence of a key is checked.
        /// </summary>
        private readonly Dictionary<MoveTransform, bool> slowed = new Dictionary<MoveTransform, bool>();

        /// <summary>   The fill and the ring are spawned through the Vfx layer.   </summary>
        public static void Create(Player owner, ShotPipeline pipeline, float seconds)
        {
            // The bubble is a standalone GameObject, not a child of the owner, and it destroys
            // itself in Finish.
            var go = new GameObject("mm_bubble");
            var b = go.AddComponent<BubbleFx>();
            b.owner = owner;
            b.pipeline = pipeline;
            b.life = seconds;
            // Fill and ring are separate spawned objects that Update moves and scales each frame
            // and Finish destroys.
            b.fill = Visuals.Vfx.Spawn(owner.transform.position, Visuals.Kind.Puff,
                new Color(0.5f, 0.75f, 1f, 0.16f), Radius * 2f, 262);
            b.ring = Visuals.Vfx.Spawn(owner.transform.position, Visuals.Kind.Ring,
                Blue, Radius * 2f, 263);
        }

        private void Update()
        {
            try
            {
                age += Time.deltaTime;
                // Losing the owner or running out of life ends the bubble, and Finish restores the
                // speed of every bullet it slowed.
                if (owner == null || age >= life) { Finish(); return; }
                Vector3 o = owner.transform.position;
                // The bubble itself moves along too, so a closing ring without the owner plays here.
                transform.position = o;
                // Pop in fast, then a gentle breathe.
                float grow = Mathf.Clamp01(age / 0.25f);
                // The diameter grows linearly to 13 over the first 0.25 s, then wobbles by ±2%. At
                // age 0.1, grow is 0.4, so d is about 5.2 times the sine factor.
                float d = Radius * 2f * grow * (1f + 0.02f * Mathf.Sin(age * 12f));
                if (ring != null) { ring.transform.position = o; ring.transform.localScale = new Vector3(d, d, 1f); }
                if (fill != null) { fill.transform.position = o; fill.transform.localScale = new Vector3(d, d, 1f); }
                // The bullet scan runs at most once every 0.03 s, while the visuals above update
                // every frame.
                tick -= Time.deltaTime;
                if (tick > 0f) return;
                tick = 0.03f;
                foreach (ProjectileHit h in GameApi.Bullets())
                {
                    if (h == null || GameApi.IsFriendlyBullet(h, owner, pipeline)) continue;
                    MoveTransform mt = h.GetComponentInChildren<MoveTransform>();
                    if (mt == null) continue;
                    // Distance is taken in 2D, so z is ignored.
                    bool inside = ((Vector2)(h.transform.position - o)).magnitude <= Radius;
                    bool have = slowed.ContainsKey(mt);
                    // Multiplying on entry and dividing on exit by the same 0.35 restores the
                    // speed. A bullet at 20 moves at 7 inside and returns to 20 when it leaves.
                    if (inside && !have) { mt.velocity *= Slow; slowed[mt] = true; }
                    else if (!inside && have) { mt.velocity /= Slow; slowed.Remove(mt); }
                }
            }
            catch (System.Exception e) { Guard.Report("time bubble", e); Finish(); }
        }

        /// <summary>
        /// Reached on timeout, on owner loss or after an exception. It restores every tracked
        /// bullet still alive, then removes the visuals and the bubble itself.
        /// </summary>
        private void Finish()
        {
            foreach (KeyValuePair<MoveTransform, bool> kv in slowed)
                if (kv.Key != null) kv.Key.velocity /= Slow;
            slowed.Clear();
            if (ring != null) Destroy(ring);
            if (fill != null) Destroy(fill);
            // Falls back to the bubble's own position when the owner is gone; Update keeps that
            // position matched to the owner.
            Visuals.Vfx.Ring(owner != null ? owner.transform.position : transform.position,
                Blue, Radius * 2.2f, 0.3f);
            Destroy(gameObject);
        }
    }
}
