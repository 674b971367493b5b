using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // See EFFECTS.md: every Nth volley fires an orb that leaves behind a black hole where it ends.
    public sealed class SingularityEffect : MayhemEffect
    {
        private int volleys;

        protected override void Begin() { Pipeline.AfterVolley += OnVolley; }
        protected override void End()
        {
            if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
        }
        protected override void OnRoundReset() { volleys = 0; }

        private void OnVolley()
        {
            // The threshold shrinks with stacks: one stack fires every 5th volley, three or more
            // every 3rd.
            if (Dead || ++volleys < Mathf.Max(3, 6 - Stacks)) return;
            volleys = 0;
            Vector2 aim = Pipeline.Aim;
            // Captured in locals so the finish callback uses this volley's owner and pipeline.
            Player me = Owner;
            ShotPipeline pipe = Pipeline;
            Bolt b = Bolt.Spawn(Owner, Pipeline.Muzzle, aim * 14f, 0f, 1.1f, Kind.Hole,
                Color.white, 1.4f, 0f, 1.2f, 0.2f, 0f, 0f, false, 0f);
            b.gameObject.AddComponent<SkinFx>().Spin = 360f;
            b.OnFinish = p => BlackHole.Create(me, pipe, p);
        }
    }
}
