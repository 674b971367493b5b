/*
 * While the owner is alive and airborne, spawns one pale star burst just below them at a fixed
 * interval.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MoonBootsEffect : MayhemEffect
{
    private float timer;

    protected override void Tick()
    {
        if (Dead || Data.isGrounded) return;
        timer -= Time.deltaTime;
        // The timer starts at zero, so the first airborne frame fires; it pauses while grounded.
        if (timer > 0f) return;
        timer = 0.12f;
        Visuals.Vfx.Burst(Owner.transform.position + Vector3.down * 0.9f, Visuals.Kind.Star,
            new Color(0.8f, 0.85f, 1f), 1, 1.5f, 0.6f, 0.45f);
    }
}
