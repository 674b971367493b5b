using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // See EFFECTS.md: every 7th volley spins -> jackpot (lots of gold) / cherries (life)
    // / lemons (next shots hit harder) / bzzt.
    public sealed class SlotMachineEffect : MayhemEffect
    {
        private int volleys;
        private int spins;
        private int boost;     // shots left at x1.6 damage
        /// <summary>
        /// Outcome index 0 to 3. It is shown when rolled and applied at resolveAt.
        /// </summary>
        private int pending;
        /// <summary>
        /// -1 means no spin is waiting to resolve.
        /// </summary>
        private float resolveAt = -1f;

        protected override void Begin() { Pipeline.AfterVolley += OnVolley; Pipeline.Modify += Mod; }
        protected override void End()
        {
            if (Pipeline == null) return;
            Pipeline.AfterVolley -= OnVolley;
            Pipeline.Modify -= Mod;
        }
        /// <summary>
        /// spins is not reset, so the seeded roll sequence keeps advancing across rounds.
        /// </summary>
        protected override void OnRoundReset() { volleys = 0; boost = 0; resolveAt = -1f; }

        private bool usedBoost;

        private void Mod(ShotContext c)
        {
            if (boost <= 0) return;
            usedBoost = true;
            c.DamageMult *= 1.6f;
            Vfx.Skin(c.Bullet, Kind.Lemon, Color.white, 0.8f, 360f, 0f, Kind.Dot,
                null, 0.4f, Kind.Star, null, 4, true);
        }

        private void OnVolley()
        {
            if (usedBoost) { usedBoost = false; boost--; }   // one shot per volley, not per pellet
            if (Dead || resolveAt >= 0f) return;             // one spin at a time
            volleys++;
            if (volleys % 7 != 0) return;
            // Seeded from view id and spin number, so every machine rolls the same outcome.
            int seed = GameApi.ViewId(Data) * 6007;
            int n = ++spins;
            double roll = Rand.Make(seed + n * 173).NextDouble();
            // Base odds: 12% jackpot, 30% cherry, 30% lemon, the rest bzzt; Luck widens the jackpot.
            double w = 0.12 + 0.03 * Synergy.Extra(Owner, Theme.Luck);
            // Example: one extra Luck gives w = 0.15. A roll below 0.15 is jackpot, below 0.45
            // cherries, below 0.75 lemons, and anything else is bzzt.
            pending = roll < w ? 0 : roll < w + 0.3 ? 1 : roll < w + 0.6 ? 2 : 3;
            Vector3 pos = Owner.transform.position;
            switch (pending)
            {
                case 0: SlotFx.Spawn(pos, Kind.Seven, Kind.Seven, Kind.Seven); break;
                case 1: SlotFx.Spawn(pos, Kind.Cherry, Kind.Cherry, Kind.Cherry); break;
                case 2: SlotFx.Spawn(pos, Kind.Lemon, Kind.Lemon, Kind.Lemon); break;
                default: SlotFx.Spawn(pos, Kind.Seven, Kind.Cherry, Kind.Lemon); break;
            }
            Sfx.Cue("slot_machine", pos, 0.4f, 0.8f);
            resolveAt = Time.time + 1.4f;
        }

        private void CoinRain(Vector3 from)
        {
            Rect view = GameApi.ViewRect();
            // The same seed scheme keeps the coin layout identical on every machine and distinct
            // per spin.
            System.Random rnd = Rand.Make(GameApi.ViewId(Data) * 7331 + spins * 211);
            // Most of the gold rains around enemies, the rest over the arena.
            System.Collections.Generic.List<Player> chosen = new System.Collections.Generic.List<Player>();
            foreach (Player v in GameApi.Players())
                if (GameApi.IsEnemy(Owner, v)) chosen.Add(v);
            int baseCount = 90;
            // One coin fewer per three live bolts, clamped to 30 to 90. For example, 120 active
            // bolts gives 50 coins.
            int count = Mathf.Clamp(baseCount - Bolt.ActiveCount / 3, 30, baseCount);
            for (int i = 0; i < count; i++)
            {
                float x;
                if (chosen.Count > 0 && rnd.NextDouble() < 0.65)
                    x = chosen[rnd.Next(chosen.Count)].transform.position.x + ((float)rnd.NextDouble() - 0.5f) * 9f;
                else
                    x = Mathf.Lerp(view.xMin + 1f, view.xMax - 1f, (float)rnd.NextDouble());
                float y = view.yMax + 1f + (float)rnd.NextDouble() * 14f;
                Vector2 vel = new Vector2(((float)rnd.NextDouble() - 0.5f) * 3f, -(8f + (float)rnd.NextDouble() * 10f));
                Bolt b = Bolt.Spawn(Owner, new Vector3(x, y, 0f), vel, 3f, 4f, Kind.Coin,
                    new Color(1f, 0.9f, 0.4f), 0.9f, 14f, 0.95f, 0.2f, 0f, 0f, true, 0f);
                // Uses the unseeded Random because only this sound's chance and pitch vary, and
                // they need not match across machines.
                b.OnFinish = p => { if (Random.value < 0.25f) Sfx.Cue("coin_rain", p, 0.25f, 0.8f + Random.value * 0.6f); };
            }
            Sfx.Cue("jackpot", from, 0.5f, 1f, 0.6f);
        }

        protected override void Tick()
        {
            // The outcome is applied 1.4 s after the spin, once the reels have been shown.
            if (resolveAt < 0f || Time.time < resolveAt) return;
            resolveAt = -1f;
            if (Dead) return;
            // Healing is applied only on the owning machine.
            bool heal = GameApi.IsOwner(Data);
            Vector3 pos = Owner.transform.position;
            Vector3 fx = pos + Vector3.up * 1.6f;
            switch (pending)
            {
                case 0:
                    CoinRain(pos);
                    Sfx.Cue("jackpot", pos, 0.6f); Vfx.Ring(pos, new Color(1f, 0.9f, 0.4f, 0.9f), 6f, 0.5f);
                    Fx.Pop(fx, "JACKPOT!", new Color(1f, 0.9f, 0.4f));
                    break;
                case 1:
                    if (heal) GameApi.HealPct(Owner, 20f);
                    Sfx.Cue("slot_machine", pos);
                    Vfx.Burst(pos, Kind.Cherry, Color.white, 6, 4f, 0.8f, 0.8f, -3f);
                    Fx.Pop(fx, "+20", new Color(1f, 0.4f, 0.5f));
                    break;
                case 2:
                    boost = 3;
                    Vfx.Burst(pos, Kind.Lemon, Color.white, 6, 4f, 0.8f, 0.8f, -3f);
                    Fx.Pop(fx, "HOT STREAK", new Color(1f, 0.92f, 0.3f));
                    break;
                default:
                    Fx.Pop(fx, "bzzt", Color.gray);
                    break;
            }
        }
    }
}
