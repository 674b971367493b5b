using UnityEngine;

namespace MildMayhem.Effects;

public sealed class BananaPeelEffect : MayhemEffect
{
    private const float Duration = 2.5f;
    private const float SpeedBonus = .6f;
    private const float JumpPenalty = .1f;
    private System.Action<BlockTrigger.BlockTriggerType>? handler;
    private bool active;
    private float end;
    private float dSpeed;
    private float dJump;

    protected override void Begin()
    {
        handler = _ => Trigger();
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        // Stats are reverted before unsubscribing so a removed card leaves no bonus behind.
        Revert();
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset() => Revert();

    private void Trigger()
    {
        if (Dead) return;
        // Every block pushes the end time out, even while already active.
        end = Time.time + Duration;
        var o = Owner.transform.position + Vector3.down * .8f;
        Visuals.Vfx.Burst(o, Visuals.Kind.Peel, new Color(1f, .95f, .5f), 3, 3, .9f, .9f, grav: 10f);
        Visuals.Vfx.Burst(o, Visuals.Kind.Puff, new Color(1f, 1f, .8f, .7f), 5, 3, .4f, .6f);
        // The bonus is applied once. Further blocks only refresh the duration and never stack it.
        if (active) return;
        active = true;
        // The applied amount is stored so Revert removes exactly it, even if Scale or synergy
        // changes. For example, Scale 3 is capped at 2, giving 0.6 × 2 = 1.2 before synergy.
        dSpeed = SpeedBonus * Mathf.Min(Scale, 2f) * Synergy.Mult(Owner, Theme.Mobility);
        dJump = JumpPenalty;
        Data.stats.movementSpeed += dSpeed;
        Data.stats.jump -= dJump;
        Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "WHOA", new Color(1f, .9f, .3f));
        Visuals.Sfx.Cue("banana_peel", Owner.transform.position, 0.5f);
    }

    private void Revert()
    {
        if (!active) return;
        active = false;
        Data.stats.movementSpeed -= dSpeed;
        Data.stats.jump += dJump;
    }

    protected override void Tick()
    {
        if (active && Time.time >= end) Revert();
    }
}
