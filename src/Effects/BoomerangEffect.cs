/*
 * While active, multiplies each shot's damage by 1.35 and gives the bullet a boomerang component
 * and skin through the pipeline's Modify event.
 */
namespace MildMayhem.Effects;

public sealed class BoomerangEffect : MayhemEffect
{
    protected override void Begin() => Pipeline.Modify += Mod;
    protected override void End()
    {
        // Skips unsubscribing when Pipeline is null.
        if (Pipeline != null) Pipeline.Modify -= Mod;
    }

    private void Mod(ShotContext c)
    {
        c.DamageMult *= 1.35f;
        c.Bullet.AddComponent<BoomerangBullet>().Init(Owner, Ammo);
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Boomerang, UnityEngine.Color.white, 1.1f, 720f, 0f,
            Visuals.Kind.Dot, new UnityEngine.Color(1f, .7f, .3f, .6f),
            .3f, Visuals.Kind.Star, null, 4, true, true);
    }
}
