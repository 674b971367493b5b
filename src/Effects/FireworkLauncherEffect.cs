using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>   Firework Launcher: blocking, at most every 6 seconds, fires a handful of
    /// bright shots upward in a random fan. Each shot bursts into a star of light where it
    /// ends; the burst is only for show. The fan is seeded per volley so every machine
    /// sees the same one.                                                         </summary>
    public sealed class FireworkLauncherEffect : MayhemEffect
    {
        private static readonly Color[] Palette =
        {
            new Color(1.00f, 0.40f, 0.40f), new Color(1.00f, 0.85f, 0.30f),
            new Color(0.40f, 0.90f, 1.00f), new Color(0.70f, 0.50f, 1.00f), new Color(0.50f, 1.00f, 0.50f),
        };
        private const float Cooldown = 6f;

        private System.Action<BlockTrigger.BlockTriggerType> handler;
        private float ready;
        private int volley;

        protected override void Begin()
        {
            handler = _ => Launch();
            Block.BlockAction += handler;
        }

        protected override void End()
        {
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        protected override void OnRoundReset() => ready = 0f;

        private void Launch()
        {
            if (Dead || Time.time < ready) return;
            ready = Time.time + Cooldown;
            // The seed mixes view id, volley count and fight, so machines that agree on all three
            // get the same fan.
            int seed = GameApi.ViewId(Data) * 4513 + ++volley * 1013 + Fight * 17;
            System.Random r = Rand.Make(seed);
            // 1 stack gives 3 shots; 3 or more stacks give the maximum of 5.
            int n = 2 + Mathf.Min(Stacks, 3);
            float mult = Synergy.Mult(Owner, Theme.Explosive);
            Vector3 from = Owner.transform.position + Vector3.up * 1f;
            for (int i = 0; i < n; i++)
            {
                // All fan values come from r, never Unity's Random, so the fan stays identical
                // across machines.
                Color c = Palette[r.Next(Palette.Length)];
                // Sideways speed from -4.5 to 4.5, upward speed from 13 to 17.
                Vector2 vel = new Vector2((float)(r.NextDouble() - 0.5) * 9f, 13f + (float)r.NextDouble() * 4f);
                Bolt bolt = Bolt.Spawn(Owner, from, vel, 9f * mult, 3f,
                    Visuals.Kind.Star, c, 1.1f, 0f, 0.9f, 0.4f, 2.8f, 90f, true, 4.5f);
                bolt.WithTrail(Visuals.Kind.Dot, new Color(c.r, c.g, c.b, 0.7f), 0.4f);
                // c is declared inside the loop, so each burst uses its own shot's colour.
                bolt.OnFinish = p => Burst(p, c);
            }
            Fx.Pop(from + Vector3.up * 0.8f, "FIRE!", new Color(1f, 0.85f, 0.4f));
            Visuals.Sfx.Cue("firework_launcher", from, 0.5f);
        }

        /// <summary>   Sizzle only: bright, lingering and a bit loud since this is the show. </summary>
        private static void Burst(Vector3 p, Color c)
        {
            Visuals.Vfx.Burst(p, Visuals.Kind.Star, c, 16, 11f, 0.8f, 0.9f, 3f);
            Visuals.Vfx.Burst(p, Visuals.Kind.Star, Color.white, 8, 7f, 0.6f, 0.7f, 3f);
            Visuals.Vfx.Ring(p, c, 5f, 0.4f);
            Visuals.ShakeFx.Kick(0.12f, 0.15f);
            // Random.value only varies the pitch locally and doesn't touch the seeded fan.
            Visuals.Sfx.Cue("firework_burst", p, 0.45f, 0.9f + Random.value * 0.3f);
        }
    }
}
