/*
 * Counts volleys fired through the owner's shot pipeline and, on every Nth one, launches a
 * spinning orb whose finish opens a black hole; the count resets each round and after each orb.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Singularity: every Nth volley also fires a spinning dark orb; where the orb ends a black hole opens.
    public sealed class SingularityEffect : MayhemEffect
    {
        private int volleys;

        protected override void Begin() { Pipeline.AfterVolley += OnVolley; }
        protected override void End() { if (Pipeline != null) Pipeline.AfterVolley -= OnVolley; }
        protected override void OnRoundReset() { volleys = 0; }

        private void OnVolley()
        {
            // The threshold shrinks with stacks as 6 - Stacks, floored at 3, so one stack fires on
            // every fifth volley and three or more stacks on every third.
            if (Dead || ++volleys < Mathf.Max(3, 6 - Stacks)) return;
            volleys = 0;
            Vector2 aim = Pipeline.Aim;
            Player owner = Owner; ShotPipeline pipe = Pipeline;
            Bolt b = Bolt.Spawn(Owner, Pipeline.Muzzle, aim * 14f, 0f, 1.10f, Kind.Hole, Color.white, 1.4f, 0f, 1.2f, 0.2f, 0f, 0f, false, 0f);
            b.gameObject.AddComponent<SkinFx>().Spin = 360f;
            b.OnFinish = p => BlackHole.Create(owner, pipe, p);
        }
    }
}
