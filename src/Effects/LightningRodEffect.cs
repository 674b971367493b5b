using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // See EFFECTS.md: every 8 s lightning strikes at the nearest enemy, one bolt per stack
    // (up to three), fanned out to either side.
    public sealed class LightningRodEffect : MayhemEffect
    {
        private const float Interval = 8f;
        private float timer;

        protected override void OnRoundReset() { timer = 0f; }

        protected override void Tick()
        {
            if (Dead || !BattleActive) return;
            timer += Time.deltaTime;
            if (timer < Interval) return;
            timer = 0f;
            // The timer resets on every machine, but only the owner launches strikes.
            if (!GameApi.IsOwner(Data)) return;
            Player t = GameApi.NearestEnemy(Owner, Owner.transform.position);
            if (t == null) return;
            int bolts = Mathf.Min(Stacks, 3);
            for (int i = 0; i < bolts; i++)
                StrikeFx.Launch(Owner, t, StrikeFx.Mode.Lightning, (i % 2 == 0 ? 1 : -1) * 2.6f * ((i + 1) / 2), 0);
        }
    }
}
