using UnityEngine;

namespace MildMayhem.Effects;

public sealed class CoinFlipEffect : MayhemEffect
{
    private int magazine;
    private int lastAmmo;
    private bool heads;

    protected override void Begin()
    {
        lastAmmo = GameApi.GetAmmo(Ammo);
        Pipeline.Modify += Mod;
        Flip();
    }

    protected override void End()
    {
        if (Pipeline != null) Pipeline.Modify -= Mod;
    }

    protected override void OnRoundReset()
    {
        lastAmmo = GameApi.GetAmmo(Ammo);
        Flip();
    }

    protected override void Tick()
    {
        var ammo = GameApi.GetAmmo(Ammo);
        // A refund this frame or last is not treated as a reload.
        var refilled = Time.frameCount - Pipeline.LastRefundFrame <= 1;
        // A new flip happens only when ammo rises to full, meaning a reload has finished.
        if (ammo > lastAmmo && ammo >= Ammo.maxAmmo && !refilled) Flip();
        lastAmmo = ammo;
    }

    private void Flip()
    {
        // The seed comes from the view id and the magazine counter, so every client reaches the
        // same result per magazine without syncing it.
        var seed = GameApi.ViewId(Data) * 7919 + ++magazine * 104729;
        var rng = Rand.Make(seed);
        heads = rng.NextDouble() < .5;
        // The result is set before the death check, so only the feedback is skipped while dead.
        if (Dead) return;
        Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, heads ? "HEADS!" : "tails",
            heads ? new Color(1f, .85f, .2f) : Color.gray);
        Visuals.Sfx.Cue("coin_flip", Owner.transform.position, 0.5f);
    }

    private void Mod(ShotContext c)
    {
        // Heads gives ×1.65 at Scale 1, up to ×2.04 with the Scale cap, scaled by Luck synergy.
        // Tails always gives ×0.9.
        c.DamageMult *= heads
            ? 1f + .65f * Mathf.Min(Scale, 1.6f) * Synergy.Mult(Owner, Theme.Luck)
            : .9f;
        var col = heads ? new Color(1f, .92f, .5f) : new Color(.65f, .68f, .78f);
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Coin, col, .9f, 540f, 0f,
            Visuals.Kind.Star, col, .35f,
            Visuals.Kind.Star, col, 4, true, true);
    }
}
