using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// Every 12 seconds a pizza is sent falling from the top of the arena at a random spot. It drops under
    /// gravity, lands, and heals you when you reach it.
    public sealed class PizzaEffect : MayhemEffect
    {
        float timer;
        int wave;

        protected override void OnRoundReset() => timer = 0f;

        protected override void Tick()
        {
            // Every client runs the timer. Only the owner sends the spawn event, so each pizza is
            // created once.
            if (Dead || !BattleActive) return;
            timer += Time.deltaTime;
            if (timer < 12f) return;
            timer = 0f;
            if (!GameApi.IsOwner(Data)) return;

            var view = GameApi.ViewRect();
            // The seed mixes the view id and the wave count, so successive waves land at different
            // spots.
            int seed = GameApi.ViewId(Data) * 2851 + (++wave) * 733;
            // The spawn spot stays 3 units inside each side of the view and 1 unit above its top.
            float x = UnityEngine.Mathf.Lerp(view.xMin + 3f, view.xMax - 3f, (float)Rand.Make(seed).NextDouble());
            // The heal is 30 times Scale, with Scale capped at 1.6, so at most 48.
            Net.Event(Net.EvPizza, Owner, null, wave, Net.Join(x, view.yMax + 1f, 30f * UnityEngine.Mathf.Min(Scale, 1.6f)));

            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "DELIVERY!", new Color(1f, 0.85f, 0.4f));
        }
    }
}
