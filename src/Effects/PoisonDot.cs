using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Poison deals a share of max health every half second for the given time.
    // A new dose on a player who is already poisoned restarts the effect with
    // the new amount.
    public sealed class PoisonDot : MonoBehaviour
    {
        private Player victim;
        private Player owner;
        private float perTick;
        private float left;
        private float tick;

        public static void Apply(Player owner, Player victim, float totalPct, float seconds)
        {
            // Only the owner's client starts poison, so the damage is dealt once.
            if (victim == null || owner == null || !GameApi.IsMine(owner)) return;
            PoisonDot d = victim.GetComponent<PoisonDot>();
            if (d == null)
            {
                d = victim.gameObject.AddComponent<PoisonDot>();
                Sfx.Cue("poison", victim.transform.position, 0.4f, 1f);
            }
            // A new dose overwrites the amount and time, but the tick timer carries on, so the
            // half-second rhythm is kept.
            d.victim = victim;
            d.owner = owner;
            // For example, 8% over 3 s gives six half-second ticks of about 1.33% each.
            d.perTick = totalPct / (seconds / 0.5f);
            d.left = seconds;
        }

        private void Update()
        {
            // Ends early if the victim dies or either player is gone.
            if (victim == null || owner == null || !GameApi.IsAlive(victim))
            {
                Destroy(this);
                return;
            }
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
