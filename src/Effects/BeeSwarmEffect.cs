/*
 * Every fourth volley fired through the owner's pipeline spawns a fan of reflectable bee bolts at
 * the muzzle, and each bolt poisons any player it hits. Begin subscribes OnVolley to AfterVolley,
 * End unsubscribes it, and the volley counter resets each round.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    public sealed class BeeSwarmEffect : MayhemEffect
    {
        int volleys;
        protected override void Begin() { Pipeline.AfterVolley += OnVolley; }
        protected override void End() { if (Pipeline != null) Pipeline.AfterVolley -= OnVolley; }
        protected override void OnRoundReset() { volleys = 0; }

        void OnVolley()
        {
            // Every 4th volley releases a fan of bees that poison whoever they sting.
            if (Dead || ++volleys % 4 != 0) return;
            volleys = 0;
            Vector2 dir = Pipeline.Aim;
            // Fan size is 4, plus 2 per stack for up to 3 stacks, plus 1 per Swarm extra for up to
            // 3. For example, 2 stacks and 1 extra give 4+4+1 = 9 bolts, and the cap is 13.
            int count = 4 + 2 * Mathf.Min(Stacks, 3) + Mathf.Min(Synergy.Extra(Owner, Theme.Swarm), 3);
            Vector3 origin = Pipeline.Muzzle;
            for (int i = 0; i < count; i++)
            {
                // Bolts spread evenly around the aim in steps of 0.3 rad. With 5 bolts the offsets
                // are -0.6, -0.3, 0, 0.3 and 0.6.
                float off = (i - (count - 1) / 2f) * 0.3f;
                float co = Mathf.Cos(off), si = Mathf.Sin(off);
                // Rotates the aim vector by off radians with the 2D rotation formula.
                Vector2 d = new Vector2(dir.x * co - dir.y * si, dir.x * si + dir.y * co);
                Bolt b = Bolt.Spawn(Owner, origin, d * 10f, 4f * Synergy.Mult(Owner, Theme.Swarm), 7f, Kind.Bee, Color.white, 1f, 0f, 0.9f, -1f, 0f, 0f, true, 4f);
                b.MakeReflectable();
                // The owner and the poison amount are copied into locals, so each hit callback
                // uses the values from when its bolt spawned.
                Player me = Owner;
                float poison = 6f * Synergy.Mult(Owner, Theme.Swarm);
                b.OnHitPlayer = victim => PoisonDot.Apply(me, victim, poison, 3f);
            }
            Fx.Pop(origin + Vector3.up, "BZZZ", new Color(1f, 0.9f, 0.3f));
        }
    }
}
