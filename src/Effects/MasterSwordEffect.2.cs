using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MasterSwordEffect : MayhemEffect
{
    private const float SpinRadius = 4.5f;
    private const float SpinCooldown = 1f;
    private static readonly Color Light = new(0.65f, 0.9f, 1f);

    private System.Action<BlockTrigger.BlockTriggerType> handler;
    private float spinReady;

    protected override void Begin()
    {
        Pipeline.AfterVolley += OnVolley;
        // The delegate is stored so that End removes this same instance.
        handler = _ => Spin();
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    private void OnVolley()
    {
        // The wave fires only at 99% health or more.
        if (Dead || GameApi.HealthFraction(Data) < 0.99f) return;
        Vector2 aim = Pipeline.Aim;
        Vector3 from = Pipeline.Muzzle;
        // Damage is 12 × Scale capped at 1.8, so at most 21.6.
        Bolt.Spawn(Owner, from, aim * 22f, 12f * Mathf.Min(Scale, 1.8f), 1.2f,
            Visuals.Kind.Crescent, Light, 1.8f, 0f, 1.1f, -1f, 0f, 0f, true, 0f);
        Visuals.Vfx.Burst(from, Visuals.Kind.Star, Light, 4, 6f, 0.3f, 0.5f);
    }

    private void Spin()
    {
        // A block triggers a spin at most once per second.
        if (Dead || Time.time < spinReady) return;
        spinReady = Time.time + SpinCooldown;
        Vector3 at = Owner.transform.position;
        var swing = Visuals.Vfx.Spawn(at, Visuals.Kind.Sword, Color.white, 5f, 290);
        swing.AddComponent<Visuals.Particle>().Init(Vector2.zero, 0f, 0.35f, 3f, 900f);
        Visuals.Vfx.Ring(at, Light, SpinRadius * 2f, 0.35f);
        Visuals.Vfx.Burst(at, Visuals.Kind.Crescent, Light, 8, 10f, 0.4f, 1f);
        Visuals.Sfx.Cue("master_sword", at, 0.6f, 0.8f);
        Visuals.ShakeFx.Kick(0.15f, 0.2f);
        // Guard synergy scales both radius and damage: 20 × min(Scale, 1.8) × multiplier.
        float radius = SpinRadius * Synergy.Mult(Owner, Theme.Guard);
        Combat.Blast(Owner, at, radius, 20f * Mathf.Min(Scale, 1.8f) * Synergy.Mult(Owner, Theme.Guard), 5f, 0.8f);
    }
}
