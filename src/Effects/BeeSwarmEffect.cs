using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // See EFFECTS.md: every 4th volley releases a cone of poison bees.
    public sealed class BeeSwarmEffect : MayhemEffect
    {
        private int volleys;

        protected override void Begin() { Pipeline.AfterVolley += OnVolley; }
        protected override void End() { if (Pipeline != null) Pipeline.AfterVolley -= OnVolley; }
        protected override void OnRoundReset() { volleys = 0; }

        private void OnVolley()
        {
            if (Dead || ++volleys < 4) return;
            volleys = 0;
            Vector2 aim = Pipeline.Aim;
            // One stack and no Swarm gives 6 bees. The maximum is 4 + 6 + 3 = 13.
            int count = 4 + 2 * Mathf.Min(Stacks, 3) + Mathf.Min(Synergy.Extra(Owner, Theme.Swarm), 3);
            Vector3 m = Pipeline.Muzzle;
            for (int i = 0; i < count; i++)
            {
                // Bees are spaced 0.3 rad apart and centred on the aim. With 6 bees they span
                // -0.75 to +0.75 rad.
                float ang = (i - (count - 1) / 2f) * 0.3f;
                float ca = Mathf.Cos(ang), sa = Mathf.Sin(ang);
                // Rotates the aim vector by ang.
                Vector2 dir = new Vector2(aim.x * ca - aim.y * sa, aim.x * sa + aim.y * ca);
                Bolt b = Bolt.Spawn(Owner, m, dir * 10f, 4f * Synergy.Mult(Owner, Theme.Swarm),
                    7f, Kind.Bee, Color.white, 1f, 0f, 0.9f, -1f, 0f, 0f, true, 4f);
                b.MakeReflectable();
                // Captured so the hit callback keeps this volley's owner.
                Player me = Owner;
                float poison = 6f * Synergy.Mult(Owner, Theme.Swarm);
                b.OnHitPlayer = v => PoisonDot.Apply(me, v, poison, 3f);
            }
            Fx.Pop(m + Vector3.up, "BZZZ", new Color(1f, 0.9f, 0.3f));
        }
    }
}
