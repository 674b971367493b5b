using UnityEngine;

namespace MildMayhem.Effects;

public sealed class RunningStartEffect : MayhemEffect
{
    private const float RefSpeed = 14f;
    private const float MaxBonus = .65f;
    private float lastX;
    private float speed;
    private float dust;

    protected override void Begin()
    {
        lastX = Owner.transform.position.x;
        Pipeline.Modify += Mod;
    }

    protected override void End()
    {
        if (Pipeline != null) Pipeline.Modify -= Mod;
    }

    protected override void OnRoundReset()
    {
        speed = 0;
        lastX = Owner.transform.position.x;
    }

    protected override void Tick()
    {
        var x = Owner.transform.position.x;
        // This is horizontal speed from the x distance per frame. The dt floor avoids division by
        // zero, and the cap of 21 stops a sudden position jump from spiking it.
        var raw = Mathf.Min(Mathf.Abs(x - lastX) / Mathf.Max(Time.deltaTime, .0001f), 21f);
        // Each tick moves 25% of the way toward the raw value, smoothing out jitter.
        speed = Mathf.Lerp(speed, raw, .25f);
        lastX = x;
        // Dust appears above 35% of 14, about 4.9 units/s, at most every 0.12 s.
        if (Dead || speed / RefSpeed < .35f || Time.time < dust) return;
        dust = Time.time + .12f;
        Visuals.Vfx.Burst(Owner.transform.position + Vector3.down * .9f, Visuals.Kind.Puff,
            new Color(1f, .85f, .6f, .5f), 1, 2f, .4f, .7f);
    }

    private void Mod(ShotContext c)
    {
        var n = Mathf.Clamp01(speed / RefSpeed);
        // At full speed with Scale 1 and neutral synergy this gives ×1.65. Scale is capped at 1.6,
        // for at most ×2.04 before synergy.
        c.DamageMult *= 1f + n * MaxBonus * Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Mobility);
        // The flame skin shows only above 20% of the reference speed.
        if (n <= .2f) return;
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Flame, new Color(1f, .7f, .4f), .5f + .7f * n, 0f, 90f,
            Visuals.Kind.Dot, null, .4f, Visuals.Kind.Star, null, 3, true, false);
    }
}
