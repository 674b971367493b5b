/*
 * Every shot passing through the pipeline gets a snowball skin with a puff halo. A SnowballBullet
 * is attached and given the halo's transform and a strength of 1.2 + 2.4 × Scale.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Shots are snowballs wearing a frosted halo; SnowballBullet carries
    // the effect, scaled with the stacks.
    public sealed class SnowballEffect : MayhemEffect
    {
        protected override void Begin() { Pipeline.Modify += Mod; }
        protected override void End()
        {
            if (Pipeline != null) Pipeline.Modify -= Mod;
        }

        private void Mod(ShotContext c)
        {
            GameObject halo = Vfx.Skin(c.Bullet, Kind.Snowball, Color.white, 0.55f, 200f, 0f,
                Kind.Puff, new Color(0.9f, 0.95f, 1f, 0.5f), 0.5f, Kind.Star, null, 4, false, true);
            SnowballBullet b = c.Bullet.AddComponent<SnowballBullet>();
            // When Skin returns no halo, null is passed instead. With Scale 1, the strength is
            // 3.6.
            b.Init(halo != null ? halo.transform : null, 1.2f + 2.4f * Scale);
        }
    }
}
