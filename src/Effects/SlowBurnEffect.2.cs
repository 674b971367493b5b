using UnityEngine;

namespace MildMayhem.Effects;

/// <summary>
/// Damage grows with time spent without firing and reaches its cap after 4 s of idling.
/// </summary>
public sealed class SlowBurnEffect : MayhemEffect
{
    private const float FullAfter = 4f;
    private const float MaxBonus = 0.6f;

    private float idle;
    private Visuals.ChargeAura aura;

    protected override void Begin()
    {
        Pipeline.Modify += Mod;
        // Every volley restarts the idle time, so only shots fired after a pause gain the bonus.
        Pipeline.AfterVolley += Reset;
        aura = Visuals.ChargeAura.Create(Owner, new Color(1f, MaxBonus, 0.2f));
    }

    protected override void End()
    {
        if (aura != null) Object.Destroy(aura.gameObject);
        // The aura is removed even when the pipeline is already gone.
        if (Pipeline == null) return;
        Pipeline.Modify -= Mod;
        Pipeline.AfterVolley -= Reset;
    }

    protected override void OnRoundReset() => idle = 0f;

    protected override void Tick()
    {
        if (!Dead) idle += Time.deltaTime;
        if (aura != null) aura.Level = Dead ? 0f : Mathf.Clamp01(idle / FullAfter);
    }

    private void Reset() => idle = 0f;

    private void Mod(ShotContext c)
    {
        float charge = Mathf.Clamp01(idle / FullAfter);
        // At full charge with Scale 2 (capped to 1.5) the multiplier is 1 + 1 × 0.6 × 1.5 = 1.9.
        c.DamageMult *= 1f + charge * MaxBonus * Mathf.Min(Scale, 1.5f);
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Flame, Color.white,
            size: 0.6f + 0.9f * charge, spin: 90f,
            trailKind: Visuals.Kind.Dot, trailColor: new Color(1f, 0.6f, 0.2f, 0.7f),
            trailInterval: 0.3f + 0.3f * charge, accent: Visuals.Kind.Star);
    }
}
