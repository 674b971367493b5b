/*
 * Counts time while the owner is alive in an active battle. When the interval, shortened by
 * stacks, has passed, only the owning client drops a cow strike on the nearest enemy.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Every 14 s a cow falls from the sky onto the nearest enemy.
    public sealed class CowEffect : MayhemEffect
    {
        private const float Interval = 14f;
        private float timer;

        /// <summary>
        /// With 3 stacks, Rate is 1.7, so a cow falls every 14/1.7 ≈ 8.2 s.
        /// </summary>
        protected override float Rate => 1f + 0.35f * (Stacks - 1);
        protected override void OnRoundReset() { timer = 0f; }

        protected override void Tick()
        {
            if (Dead || !BattleActive) return;
            timer += Time.deltaTime;
            if (timer < Interval / Rate) return;
            // The timer resets on every client, but only the owner launches the strike.
            timer = 0f;
            if (!GameApi.IsOwner(Data)) return;
            Player t = GameApi.NearestEnemy(Owner, Owner.transform.position);
            if (t != null) StrikeFx.Launch(Owner, t, StrikeFx.Mode.Cow, 0f, 0);
        }
    }
}
