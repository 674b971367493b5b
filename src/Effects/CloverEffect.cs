/*
 * The first shot of each volley rolls once to decide whether the whole volley is lucky, and a
 * lucky roll plays a burst, a text pop and a sound. Every shot of a lucky volley then gets its
 * damage multiplied and a clover skin.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Each volley has a 12.5% chance per stack (more with Luck, capped at 36%)
    // to be LUCKY: its bullets deal x2.2 damage and wear a golden clover skin.
    public sealed class CloverEffect : MayhemEffect
    {
        private static readonly Color Gold = new Color(1f, 0.9f, 0.4f, 0.8f);

        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End()
        {
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        private int volleys;
        private bool crit;

        private void Mod(ShotContext c)
        {
            if (c.FirstInVolley)
            {
                // The seed comes from the player's view id and the volley count, so the roll
                // depends only on those values.
                int seed = GameApi.ViewId(Data) * 997;
                int n = ++volleys;
                // With Scale 2 and 1 Luck extra, the chance is min(0.25 + 0.03, 0.36) = 0.28.
                crit = Rand.Make(seed + n * 131).NextDouble() <
                       Mathf.Min(0.125f * Scale + 0.03f * Synergy.Extra(Owner, Theme.Luck), 0.36f);
                if (crit)
                {
                    Vfx.Burst(Pipeline.GunPosition, Kind.Clover, Color.white, 4, 6f, 0.6f, 0.7f, 2f);
                    Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "LUCKY!", new Color(0.4f, 1f, 0.5f));
                    Sfx.Cue("four_leaf_clover", Owner.transform.position);
                }
            }
            // crit keeps the first shot's result, so the later shots of the same volley reuse it
            // without rolling again.
            if (!crit) return;
            c.DamageMult *= 2.2f;
            Vfx.Skin(c.Bullet, Kind.Clover, Color.white, 1.1f, 360f, 0f, Kind.Star,
                Gold, 0.4f, Kind.Star, null, 4, true, true);
        }
    }
}
