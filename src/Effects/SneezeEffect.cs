using UnityEngine;

namespace MildMayhem.Effects;

public sealed class SneezeEffect : MayhemEffect
{
    private static readonly Color Green = new(.55f, 1f, .4f);
    private const float Interval = 6f;

    private float timer;
    private bool armed;
    private int extra;
    /// <summary>
    /// This spread is added while armed and removed again on Disarm.
    /// </summary>
    private float spreadAdd = 0.15f;
    private float dmgMult = 1f;
    private float dmgDelta;
    private Visuals.ChargeAura aura = null!;

    protected override void Begin()
    {
        Pipeline.AfterVolley += Disarm;
        Pipeline.Modify += Mod;
        aura = Visuals.ChargeAura.Create(Owner, Green);
    }

    protected override void End()
    {
        // Disarm runs before unsubscribing so the gun stats are restored.
        Disarm();
        if (aura != null) Destroy(aura.gameObject);
        if (Pipeline == null) return;
        Pipeline.AfterVolley -= Disarm;
        Pipeline.Modify -= Mod;
    }

    protected override void OnRoundReset()
    {
        Disarm();
        timer = 0;
    }

    protected override void StacksChanged()
    {
        // Re-arming makes the extra shots and damage match the new stack count. Disarm removes the
        // old amounts first.
        if (!armed) return;
        Disarm();
        Arm();
    }

    protected override void Tick()
    {
        // The aura fills as the timer runs and stays full while armed.
        if (aura != null) aura.Level = Dead ? 0f : armed ? 1f : Mathf.Clamp01(timer / Interval);
        // The timer only runs while disarmed. The next volley disarms, and the timer restarts from
        // zero.
        if (armed || Dead || !BattleActive) return;
        timer += Time.deltaTime;
        if (timer < Interval) return;
        Arm();
    }

    private void Arm()
    {
        armed = true;
        extra = 3 + 2 * Stacks;
        // For example, 1 stack gives extra = 5 and dmgMult = 1.5 / 6 = 0.25. A single-shot gun
        // then fires 6 shots at a quarter damage each, 1.5× in total.
        dmgMult = 1.5f / (1 + extra);
        Gun.numberOfProjectiles += extra;
        Gun.spread += spreadAdd;
        // The change is stored as a delta so Disarm subtracts exactly what was added, even if
        // other effects changed damage meanwhile.
        dmgDelta = Gun.damage * (dmgMult - 1f);
        Gun.damage += dmgDelta;
        Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "*sniff*", Color.white);
        Visuals.Sfx.Cue("sneezing_fit", Owner.transform.position, 0.5f);
    }

    private void Disarm()
    {
        if (!armed) return;
        armed = false;
        timer = 0;
        // The floors keep the gun usable if other changes leave the stats lower than expected.
        Gun.numberOfProjectiles = Mathf.Max(1, Gun.numberOfProjectiles - extra);
        Gun.spread = Mathf.Max(0f, Gun.spread - spreadAdd);
        Gun.damage = Mathf.Max(0.05f, Gun.damage - dmgDelta);
        dmgDelta = 0f;
    }

    private void Mod(ShotContext c)
    {
        if (!armed) return;
        Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Drop, Green, .55f, 0f, 90f, Visuals.Kind.Dot, null,
            .4f, Visuals.Kind.Star, null, 4, true, false);
        // The muzzle burst and pop-up play once per volley, not once per projectile.
        if (!c.FirstInVolley) return;
        Visuals.Vfx.Burst(Pipeline.GunPosition, Visuals.Kind.Drop, Green, 10, 7f, .5f, .5f, grav: 8f);
        Fx.Pop(Pipeline.GunPosition + Vector3.up, "ACHOO!", Green);
    }
}
