using UnityEngine;

namespace MildMayhem.Effects
{
    /// <summary>More damage the longer you go without a volley: up to +60% (scaled by stacks, capped) after 4s idle; resets on any volley. Bullets burn hotter and a charge aura fills as the timer builds.</summary>
    public sealed class SlowBurnEffect : MayhemEffect
    {
        private const float FullAfter = 4f, MaxBonus = 0.6f;
        private float idle = 0f;
        private Visuals.ChargeAura aura;

        protected override void Begin()
        {
            Pipeline.Modify += Mod; Pipeline.AfterVolley += Reset;
            aura = Visuals.ChargeAura.Create(Owner, new Color(1f, 0.6f, 0.2f));
        }
        protected override void End()
        {
            if (aura != null) UnityEngine.Object.Destroy(aura.gameObject);
            if (Pipeline == null) return;
            Pipeline.Modify -= Mod; Pipeline.AfterVolley -= Reset;
        }
        protected override void OnRoundReset() { idle = 0f; }
        protected override void Tick()
        {
            // Idle time does not accrue while dead, but death does not clear it either. The aura
            // simply shows 0 while dead.
            if (!Dead) idle += Time.deltaTime;
            if (aura != null) aura.Level = Dead ? 0f : Mathf.Clamp01(idle / FullAfter);
        }
        private void Reset() { idle = 0f; }

        private void Mod(ShotContext c)
        {
            float p = Mathf.Clamp01(idle / FullAfter);
            // Scale is capped at 1.5, so the most is ×1.9. At 2 s idle, p = 0.5, and Scale 1
            // gives ×1.3.
            c.DamageMult *= 1f + p * MaxBonus * Mathf.Min(Scale, 1.5f);
            Visuals.Vfx.Skin(c.Bullet, Visuals.Kind.Flame, Color.white,
                0.6f + 0.9f * p, 0f, 90f, Visuals.Kind.Dot, new Color(1f, 0.6f, 0.2f, 0.7f), 0.3f + 0.3f * p);
        }
    }
}
