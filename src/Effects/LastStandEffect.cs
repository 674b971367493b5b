/*
 * Boosts shot damage while the owner is below 45% health. Tick recomputes the state each time it
 * runs and shows the popup and sound only when the state turns on. Mod, hooked into
 * Pipeline.Modify, multiplies damage and reskins the bullet while active, and a new round clears
 * the state.
 */
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class LastStandEffect : MayhemEffect
{
    private const float Threshold = 0.45f;
    private const float Bonus = 0.8f;

    private bool active;

    protected override void Begin() => Pipeline.Modify += Mod;
    protected override void End()
    {
        if (Pipeline != null) Pipeline.Modify -= Mod;
    }

    protected override void OnRoundReset() => active = false;

    protected override void Tick()
    {
        bool now = !Dead && BattleActive && GameApi.HealthFraction(Data) < Threshold;
        if (now && !active)
        {
            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "LAST STAND!", new Color(1f, 0.3f, 0.3f));
            Sfx.Cue("last_stand", Owner.transform.position, 0.6f);
        }
        active = now;
    }

    private void Mod(ShotContext c)
    {
        if (!active) return;
        // 1 + 0.8 times Scale capped at 1.5, times the Guard synergy; with Scale 1 and a
        // multiplier of 1 this gives 1.8, and with capped Scale 2.2.
        c.DamageMult *= 1f + Bonus * Mathf.Min(Scale, 1.5f) * Synergy.Mult(Owner, Theme.Guard);
        Vfx.Skin(c.Bullet, Kind.Drop, new Color(1f, 0.5f, 0.4f), 0.8f, 0f, 90f, Kind.Dot, null, 0.4f, Kind.Star, null, 4, true, false);
    }
}
