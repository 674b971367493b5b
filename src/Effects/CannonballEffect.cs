using UnityEngine;

namespace MildMayhem.Effects;

public sealed class CannonballEffect : MayhemEffect
{
    protected override void Begin() => Pipeline.Modify += Mod;
    protected override void End()
    {
        if (Pipeline != null) Pipeline.Modify -= Mod;
    }

    private void Mod(ShotContext c)
    {
        var smoke = new Color(.78f, .78f, .82f, .6f);
        var smokeHot = new Color(.9f, .9f, .95f, .85f);
        // Every bullet gets the cannonball skin.
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Cannonball, Color.white, .95f, 160f, 0f,
            Visuals.Kind.Puff, smoke, .8f,
            Visuals.Kind.Puff, smokeHot, 7, false, true);
        // The muzzle smoke, sparks and ring play only once per volley.
        if (!c.FirstInVolley) return;
        Visuals.Vfx.Burst(Pipeline.GunPosition, Visuals.Kind.Puff,
            new Color(.85f, .85f, .9f, .8f), 8, 4f, .6f, 1.2f);
        Visuals.Vfx.Burst(Pipeline.GunPosition, Visuals.Kind.Star,
            new Color(1f, .75f, .25f), 4, 8f, .3f, .6f);
        Visuals.Vfx.Ring(Pipeline.GunPosition, new Color(1f, .85f, .5f, .9f), 2.5f, .25f);
    }
}
