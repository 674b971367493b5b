/*
 * Block-placed proximity traps. TrapsEffect spaces placements one second apart and counts them
 * against a per-round limit. It keeps each trap it creates in a list so that End, round reset and
 * battle end can remove them all. Each TrapFx counts down three seconds, then checks enemy
 * distance every frame and explodes on the first enemy within reach. Visuals play on every
 * machine, while damage and knockback apply only where GameApi.IsMine(owner) holds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>   Traps: blocking plants a trap at your feet. After a 3 second countdown any
    /// enemy that comes close sets it off; the blast deals half of each nearby enemy's max
    /// health. Up to five per round.                                              </summary>
    public sealed class TrapsEffect : MayhemEffect
    {
        /// <summary>
        /// Placements per round. placed is reset only in OnRoundReset, not in Clear or OnBattleEnd.
        /// </summary>
        private const int Max = 5;
        /// <summary>
        /// Exploded traps destroy themselves but stay in this list. Clear skips them through
        /// Unity's null check on destroyed objects.
        /// </summary>
        private readonly List<TrapFx> traps = new List<TrapFx>();
        private System.Action<BlockTrigger.BlockTriggerType> handler;
        private float ready;
        private int placed;

        protected override void Begin()
        {
            handler = _ => Place();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            Clear();
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset()
        {
            ready = 0f;
            placed = 0;
            Clear();
        }

        protected override void OnBattleEnd() => Clear();

        private void Clear()
        {
            foreach (TrapFx t in traps) if (t != null) t.Remove();
            traps.Clear();
        }

        private void Place()
        {
            // The cooldown check runs before the limit check, and the "NO TRAPS LEFT" branch
            // returns without setting a new cooldown.
            if (Dead || Time.time < ready) return;
            if (placed >= Max)
            {
                Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "NO TRAPS LEFT",
                    new Color(0.8f, 0.8f, 0.85f));
                return;
            }
            ready = Time.time + 1f;
            placed++;
            // The trap is placed 0.75 units below the owner's position.
            traps.Add(TrapFx.Create(Owner, Owner.transform.position + Vector3.down * 0.75f));
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f,
                "TRAP " + placed + "/" + Max, new Color(1f, 0.8f, 0.3f));
        }
    }

    /// <summary>   One placed trap: counts down, then arms and blasts once an enemy comes
    /// within reach.                                                              </summary>
    public sealed class TrapFx : MonoBehaviour
    {
        private const float ArmTime = 3f;
        private const float Trigger = 2.1f;   // how close an enemy must come

        private Player owner;
        private SpriteRenderer sr;
        private float age;
        /// <summary>
        /// Starts at 4, above any countdown value, so the first value 3 passes the left &lt; shown
        /// test.
        /// </summary>
        private int shown = Mathf.CeilToInt(ArmTime) + 1;   // so the first countdown tick fires
        private float pulse;
        private bool done;

        public static TrapFx Create(Player owner, Vector3 pos)
        {
            GameObject go = Visuals.Vfx.Spawn(pos, Visuals.Kind.Trap, Color.white, 1.5f,
                268);
            var f = go.AddComponent<TrapFx>();
            f.owner = owner;
            f.sr = go.GetComponent<SpriteRenderer>();
            // Ring marking the trigger radius during the countdown.
            Visuals.Vfx.Telegraph(pos + Vector3.up * 0.2f, new Color(1f, 0.7f, 0.2f, 0.9f),
                Trigger * 2.2f, ArmTime);
            Visuals.Sfx.Cue("traps", pos, 0.5f);
            return f;
        }

        public void Remove() { done = true; Destroy(gameObject); }

        private void Update()
        {
            if (done) return;
            try
            {
                age += Time.deltaTime;
                // Armed once age reaches 3 s; enemy detection starts on the frame the trap arms.
                bool armed = age >= ArmTime;

                // Countdown ticks.
                int left = Mathf.CeilToInt(ArmTime - age);
                // left is the ceiling of the seconds remaining: 3 at age 0.2, 2 at 1.5 and 1 at
                // 2.9. Each value pops once because shown only decreases, and 0 is never shown.
                if (!armed && left < shown && left > 0)
                {
                    shown = left;
                    Fx.Pop(transform.position + Vector3.up * 1.2f, left.ToString(),
                        new Color(1f, 0.85f, 0.4f));
                    // The pitch rises with each tick: 0.8 at 3, 0.95 at 2 and 1.1 at 1.
                    Visuals.Sfx.Cue("trap_arm", transform.position, 0.3f, 0.8f + 0.15f * (ArmTime - left));
                }

                if (sr != null)
                    sr.color = armed
                        ? new Color(1f, 0.55f + 0.45f * Mathf.Sin(Time.time * 8f), 0.55f, 1f)
                        : new Color(1f, 1f, 1f, 0.5f + 0.2f * Mathf.Sin(Time.time * 14f));

                // Without an owner the trap keeps blinking but never triggers.
                if (!armed || owner == null) return;
                pulse -= Time.deltaTime;
                // pulse starts at 0, so the first warning ring plays on the arming frame and then
                // once per second.
                if (pulse <= 0f)
                {
                    pulse = 1f;
                    Visuals.Vfx.Ring(transform.position, new Color(1f, 0.3f, 0.2f, 0.5f), Trigger * 2f, 0.5f);
                }

                foreach (Player p in GameApi.Players())
                {
                    if (!GameApi.IsEnemy(owner, p)) continue;
                    // Trigger distance is 2.1 in 2D.
                    if (((Vector2)(p.transform.position - transform.position)).magnitude <= Trigger)
                    {
                        Boom();
                        return;
                    }
                }
            }
            catch (System.Exception e) { Guard.Report("trap", e); Remove(); }
        }

        private void Boom()
        {
            // Setting done first makes Update return at once in case it runs again before Destroy
            // takes effect.
            done = true;
            Vector3 at = transform.position;
            Visuals.Vfx.Explosion(at, 3f, 1.2f, false);
            Visuals.Sfx.Cue("trap_boom", at, 0.7f);
            Fx.Pop(at + Vector3.up * 1.6f, "SNAP!", new Color(1f, 0.4f, 0.3f));
            if (GameApi.IsMine(owner))
                foreach (Player p in GameApi.Players())
                {
                    if (!GameApi.IsEnemy(owner, p)) continue;
                    Vector2 away = p.transform.position - at;
                    // The 3.3 damage radius is wider than the 2.1 trigger, so other enemies near
                    // the one who set the trap off are hit too.
                    if (away.magnitude > 3.3f) continue;
                    // Half the enemy's max health, not scaled to the owner.
                    float dmg = 0.5f * GameApi.MaxHealthOf(p);
                    // An enemy with 100 max health takes 50. The knockback below is the away
                    // direction plus 0.4 up, normalized and times 12. An enemy straight to the
                    // right gets about (11.1, 4.5).
                    GameApi.DamagePlayer(p, dmg, away, owner);
                    // Knocked away from the blast and slightly upward.
                    Net.Knock(p, (away.normalized + Vector2.up * 0.4f).normalized * 12f, null);
                }
            // Every machine destroys the trap after the blast, whether or not it applied the
            // damage.
            Destroy(gameObject);
        }
    }
}
