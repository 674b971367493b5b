/*
 * Every seventh volley spins a slot machine seeded from the view id and the spin count, and shows
 * the reels. OnVolley stores the outcome in pending and sets resolveAt, and 1.4 s later Tick pays
 * out: a jackpot coin rain, a 20% heal, three boosted volleys, or nothing. Volleys are not counted
 * while a spin awaits payout. Mod boosts each shot while boost is above zero and sets usedBoost.
 * OnVolley then spends one charge for each volley that used it.
 */
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    public sealed class SlotMachineEffect : MayhemEffect
    {
        /// <summary>
        /// boost is the number of boosted volleys left. pending holds the outcome: 0 jackpot, 1
        /// cherry, 2 lemon, 3 miss.
        /// </summary>
        int volleys, spins, boost, pending;
        /// <summary>
        /// A value of -1 means no spin is waiting to pay out.
        /// </summary>
        float resolveAt = -1f;
        bool usedBoost;

        protected override void Begin()
        {
            Pipeline.AfterVolley += OnVolley;
            Pipeline.Modify += Mod;
        }

        protected override void End()
        {
            if (Pipeline == null) return;
            Pipeline.AfterVolley -= OnVolley;
            Pipeline.Modify -= Mod;
        }

        protected override void OnRoundReset()
        {
            volleys = 0;
            boost = 0;
            resolveAt = -1f;
        }

        void Mod(ShotContext c)
        {
            if (boost <= 0) return;
            usedBoost = true;
            c.DamageMult *= 1.6f;
            Vfx.Skin(c.Bullet, Kind.Lemon, Color.white, 0.8f, 360f, 0f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true);
        }

        void OnVolley()
        {
            // The boost charge is spent before the dead and pending checks, so it is used up even
            // when nothing else happens this volley.
            if (usedBoost)
            {
                usedBoost = false;
                boost--;
            }
            // Because of short-circuiting, ++volleys runs only when the player is alive and no
            // spin is pending.
            if (Dead || resolveAt >= 0f || ++volleys % 7 != 0) return;

            int seed = GameApi.ViewId(Data) * 6007 + ++spins * 173;
            double r = Rand.Make(seed).NextDouble();
            // Each Luck synergy raises the jackpot odds a little.
            double pJack = 0.12 + 0.03 * Synergy.Extra(Owner, Theme.Luck);
            // With no Luck, r < 0.12 is a jackpot, r < 0.42 is cherry, r < 0.72 is lemon, and the
            // remaining 0.28 is a miss.
            pending = r < pJack ? 0 : r < pJack + 0.3 ? 1 : r < pJack + 0.6 ? 2 : 3;
            Vector3 at = Owner.transform.position;
            switch (pending)
            {
                case 0: SlotFx.Spawn(at, Kind.Seven, Kind.Seven, Kind.Seven); break;
                case 1: SlotFx.Spawn(at, Kind.Cherry, Kind.Cherry, Kind.Cherry); break;
                case 2: SlotFx.Spawn(at, Kind.Lemon, Kind.Lemon, Kind.Lemon); break;
                default: SlotFx.Spawn(at, Kind.Seven, Kind.Cherry, Kind.Lemon); break;
            }
            Sfx.Cue("slot_machine", at, 0.4f, 0.8f);
            resolveAt = Time.time + 1.4f;
        }

        // Coins rain from above, mostly around the enemies; fewer when many bolts are already live.
        void CoinRain(Vector3 from)
        {
            Rect view = GameApi.ViewRect();
            System.Random rnd = Rand.Make(GameApi.ViewId(Data) * 7331 + spins * 211);
            List<Player> foes = new List<Player>();
            foreach (Player p in GameApi.Players()) { if (GameApi.IsEnemy(Owner, p)) foes.Add(p); }
            // With 60 live bolts, 90 - 20 gives 70 coins. The count is clamped to between 30 and
            // 90.
            int count = Mathf.Clamp(90 - Bolt.ActiveCount / 3, 30, 90);
            for (int i = 0; i < count; i++)
            {
                // When there are enemies, about 65% of coins fall within ±4.5 of a random enemy's
                // x. The rest land anywhere across the view, 1 unit in from each edge.
                float x = foes.Count > 0 && rnd.NextDouble() < 0.65
                    ? foes[rnd.Next(foes.Count)].transform.position.x + ((float)rnd.NextDouble() - .5f) * 9f
                    : Mathf.Lerp(view.xMin + 1f, view.xMax - 1f, (float)rnd.NextDouble());
                // Coins start 1 to 15 units above the top of the view, so they arrive staggered.
                float y = view.yMax + 1f + (float)rnd.NextDouble() * 14f;
                Vector2 vel = new Vector2(((float)rnd.NextDouble() - .5f) * 3f, -(8f + (float)rnd.NextDouble() * 10f));
                Bolt.Spawn(Owner, new Vector3(x, y, 0f), vel, 3f, 4f, Kind.Coin, new Color(1f, 0.9f, 0.4f), 0.9f, 14f, 0.95f, 0.2f, 0f, 0f, true, 0f).OnFinish = p =>
                {
                    if (UnityEngine.Random.value < 0.25f) Sfx.Cue("coin_rain", p, 0.25f, 0.8f + UnityEngine.Random.value * 0.6f);
                };
            }
            Sfx.Cue("jackpot", from, 0.5f, 1f, 0.6f);
        }

        protected override void Tick()
        {
            if (resolveAt < 0f || Time.time < resolveAt) return;
            // Clearing resolveAt first means the payout runs once, and volley counting resumes.
            resolveAt = -1f;
            if (Dead) return;
            // Only the owning client heals the owner. Visuals and the lemon boost happen on every
            // client.
            bool mine = GameApi.IsOwner(Data);
            Vector3 at = Owner.transform.position, over = at + Vector3.up * 1.6f;
            switch (pending)
            {
                case 0:
                    CoinRain(at);
                    Sfx.Cue("jackpot", at, 0.6f, 1f);
                    Vfx.Ring(at, new Color(1f, 0.9f, 0.4f, 0.9f), 6f, 0.5f);
                    Fx.Pop(over, "JACKPOT!", new Color(1f, 0.9f, 0.4f));
                    break;
                case 1:
                    if (mine) GameApi.HealPct(Owner, 20f);
                    Sfx.Cue("slot_machine", at, 0.5f, 1f);
                    Vfx.Burst(at, Kind.Cherry, Color.white, 6, 4f, 0.8f, 0.8f, -3f);
                    Fx.Pop(over, "+20", new Color(1f, 0.4f, 0.5f));
                    break;
                case 2:
                    // The next three volleys to fire shots get x1.6 damage and a lemon skin.
                    boost = 3;
                    Vfx.Burst(at, Kind.Lemon, Color.white, 6, 4f, 0.8f, 0.8f, -3f);
                    Fx.Pop(over, "HOT STREAK", new Color(1f, 0.92f, 0.3f));
                    break;
                default:
                    Fx.Pop(over, "bzzt", Color.gray);
                    break;
            }
        }
    }
}
