/*
 * Adds two attacks to a player. After each volley, if health is at least 99%, an extra crescent
 * bolt flies along the aim. Each block triggers a spin that plays effects and deals an area blast,
 * limited by a one-second cooldown. Both handlers are attached in Begin and detached in End.
 */
using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>At full health each volley also fires a crescent energy bolt forward. Blocking spins the sword out: light-blue ring, crescent burst and a blast within 4.5u, at most once per second.</summary>
    public sealed class MasterSwordEffect : MayhemEffect
    {
        private const float SpinRadius = 4.5f, SpinCooldown = 1f;
        private static readonly Color Light = new Color(0.65f, 0.9f, 1f);
        private System.Action<BlockTrigger.BlockTriggerType> handler;
        private float spinReady;

        protected override void Begin()
        {
            Pipeline.AfterVolley += OnVolley;
            // The lambda is stored so End can unsubscribe the same delegate instance.
            handler = t => Spin();
            Block.BlockAction += handler;
        }
        protected override void End()
        {
            if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
            if (Block != null && handler != null) Block.BlockAction -= handler;
        }

        private void OnVolley()
        {
            // A 99% threshold counts small rounding losses as full health.
            if (Dead || GameApi.HealthFraction(Data) < 0.99f) return;
            Vector2 a = Pipeline.Aim; Vector3 m = Pipeline.Muzzle;
            Bolt.Spawn(Owner, m, a * 22f, 12f * Mathf.Min(Scale, 1.8f), 1.2f,
                Visuals.Kind.Crescent, Light, 1.8f, 0f, 1.1f, -1f, 0f, 0f, true);
            Visuals.Vfx.Burst(m, Visuals.Kind.Star, Light, 4, 6f, 0.3f, 0.5f);
        }

        private void Spin()
        {
            if (Dead || Time.time < spinReady) return;
            spinReady = Time.time + SpinCooldown;
            Vector3 c = Owner.transform.position;
            Visuals.Vfx.Spawn(c, Visuals.Kind.Sword, Color.white, 5f, 290).AddComponent<Visuals.Particle>().Init(Vector2.zero, 0f, 0.35f, 3f, 900f);
            Visuals.Vfx.Ring(c, Light, SpinRadius * 2f, 0.35f);
            Visuals.Vfx.Burst(c, Visuals.Kind.Crescent, Light, 8, 10f, 0.4f, 1f);
            Visuals.Sfx.Cue("master_sword", c, 0.6f, 0.8f);
            Visuals.ShakeFx.Kick(0.15f, 0.2f);
            float mult = Synergy.Mult(Owner, Theme.Guard);
            // The Guard synergy scales both radius and damage. For example, mult 1.2 at Scale 1
            // gives radius 5.4 and damage 24.
            Combat.Blast(Owner, c, SpinRadius * mult, 20f * Mathf.Min(Scale, 1.8f) * mult, 5f, 0.8f);
        }
    }
}
