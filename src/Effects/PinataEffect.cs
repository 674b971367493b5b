/*
 * Sprays a ring of candy bolts whenever the owner's health falls by more than 0.5 between ticks,
 * at most once per 1.5 seconds. A lastHealth of -1 means unset, so the first tick after a round
 * reset only records health.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class PinataEffect : MayhemEffect
{
    private float lastHealth = -1f;
    private float cooldown;

    protected override void OnRoundReset() => lastHealth = -1f;

    protected override void Tick()
    {
        var hp = Data.health;
        if (lastHealth < 0f) { lastHealth = hp; return; }
        if (hp < lastHealth - .5f && Time.time >= cooldown)
        {
            cooldown = Time.time + 1.5f;
            Explode();
        }
        lastHealth = hp;
    }

    private void Explode()
    {
        // Fourteen bolts plus two per stack and per Swarm extra, each capped at three: at most 26.
        var count = 14 + 2 * Mathf.Min(Stacks, 3) + 2 * Mathf.Min(Synergy.Extra(Owner, Theme.Swarm), 3);
        var origin = Owner.transform.position;
        for (var i = 0; i < count; i++)
        {
            var a = i * Mathf.PI * 2f / count;
            // The hue follows the index, so the colors go once around the wheel.
            var col = Color.HSVToRGB(i / (float)count, .6f, 1f);
            Bolt.Spawn(Owner, origin, new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 11f, 6f, 1.3f, Visuals.Kind.Candy, col, .8f, 14f, .8f, -1f, 0f, 0f, false, 0f);
        }
        Visuals.Vfx.Ring(origin, new Color(1f, .5f, .8f, .9f), 6f, .5f);
        Visuals.Vfx.Burst(origin, Visuals.Kind.Star, new Color(1f, .9f, .4f), 10, 8, .6f, .7f, 6);
        Fx.Pop(origin + Vector3.up * 1.6f, "PINATA!", new Color(1f, .5f, .8f));
        Visuals.Sfx.Cue("pinata_panic", Owner.transform.position, 0.5f);
    }
}
