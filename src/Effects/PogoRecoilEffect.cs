/*
 * After each volley fired while airborne, pushes the player opposite their aim, with a 0.35-second
 * cooldown. The puff and ring play regardless of ownership, but only the owning client adds the
 * impulse.
 */
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// Shooting in the air kicks you the other way.
    public sealed class PogoRecoilEffect : MayhemEffect
    {
        const float Impulse = 16f;
        const float Cooldown = 0.35f;

        float next;

        protected override void Begin() => Pipeline.AfterVolley += OnVolley;

        protected override void End()
        {
            if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
        }

        void OnVolley()
        {
            if (Dead || Data.isGrounded || Time.time < next) return;
            next = Time.time + Cooldown;

            Vector3 from = Owner.transform.position + Vector3.down * 0.8f;
            Vfx.Burst(from, Kind.Puff, new Color(1f, 1f, 1f, 0.8f), 6, 3f, 0.4f, 0.7f, 0.0f);
            Vfx.Ring(from, new Color(1f, 1f, 1f, 0.9f), 2.2f, 0.3f);

            if (!GameApi.IsOwner(Data)) return;
            Vector2 dir = Data.aimDirection;
            // Strength is 16 times Scale capped at 2: Scale 1 gives 16, and Scale 3 gives 32.
            GameApi.AddImpulse(Data, -dir.normalized * (Impulse * Mathf.Min(Scale, 2f)));
        }
    }
}
