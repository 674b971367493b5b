using UnityEngine;

namespace MildMayhem.Effects;

public sealed class PanicButtonEffect : MayhemEffect
{
    private const float Threshold = .35f;
    private const float Duration = 2.5f;
    private const float SpeedBonus = 1f;

    private int used;
    private bool boosted;
    private float end;

    protected override void OnRoundReset()
    {
        used = 0;
        Unboost();
    }

    protected override void End() => Unboost();

    protected override void Tick()
    {
        if (boosted && Time.time >= end) Unboost();
        // This triggers below 35% health, at most once per stack per round. Zero health is
        // excluded so dying itself doesn't trigger it.
        if (Dead || used >= Stacks || Data.health <= 0f || GameApi.HealthFraction(Data) >= Threshold) return;
        used++;
        // Only the owner resets the block cooldown.
        if (GameApi.IsOwner(Data)) GameApi.ResetBlockCooldown(Block);
        // Triggering again while boosted neither adds more speed nor extends the end time.
        if (!boosted)
        {
            boosted = true;
            // Each Guard extra adds half a second.
            end = Time.time + Duration + .5f * Synergy.Extra(Owner, Theme.Guard);
            Data.stats.movementSpeed += SpeedBonus;
        }
        var o = Owner.transform.position;
        Visuals.Vfx.Ring(o, new Color(1f, .2f, .2f, .9f), 5f, .5f);
        Visuals.Vfx.Burst(o, Visuals.Kind.Star, new Color(1f, .3f, .3f), 8, 7, .5f, .7f);
        Fx.Pop(o + Vector3.up * 1.6f, "PANIC!", Color.red);
        Visuals.Sfx.Cue("panic_button", Owner.transform.position, 0.5f);
    }

    private void Unboost()
    {
        if (!boosted) return;
        boosted = false;
        // This subtracts the same constant that Tick added, and the boosted flag keeps the add and
        // subtract paired.
        Data.stats.movementSpeed -= SpeedBonus;
    }
}
