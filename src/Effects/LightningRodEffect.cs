using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>
    /// Every 8 s of active battle, strikes the nearest enemy with up to three bolts of
    /// lightning.
    /// </summary>
    public sealed class LightningRodEffect : MayhemEffect
    {
        const float Interval = 8f;
        float timer;
        protected override void OnRoundReset() { timer = 0f; }

        protected override void Tick()
        {
            if (Dead || !BattleActive) return;
            timer += Time.deltaTime;
            if (timer < Interval) return;
            // The timer resets before the owner check, so every client keeps the same 8 s
            // cadence even though only the owner launches strikes. A missing target still
            // costs the full interval.
            timer = 0f;
            if (!GameApi.IsOwner(Data)) return;

            Player target = GameApi.NearestEnemy(Owner, Owner.transform.position);
            if (target == null) return;
            int n = Mathf.Min(Stacks, 3);
            // Offsets come from integer division: i = 0 → 0, i = 1 → −2.6, i = 2 → +2.6,
            // giving a centre strike with one on each side. Stacks above 3 add nothing.
            for (int i = 0; i < n; i++)
                StrikeFx.Launch(Owner, target, StrikeFx.Mode.Lightning, (i % 2 == 0 ? 1 : -1) * 2.6f * ((i + 1) / 2), 0);
        }
    }
}
