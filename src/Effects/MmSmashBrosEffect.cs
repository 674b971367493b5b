using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

// Smash Bros — each hit adds % to its victim (9 per shot, 4 per beam, scaled by
// Scale up to 1.6x), and knockback grows with that %, capped at 80. The meter
// resets each round. A pop shows the victim's current %.
public sealed class MmSmashBrosEffect : MayhemEffect
{
    /// <summary>
    /// Accumulated % per victim, keyed by the victim's view id; emptied on every round reset.
    /// </summary>
    private readonly Dictionary<int, float> percent = new();

    protected override void Begin()
    {
        Pipeline.Modify += Mod;
        Combat.BeamHit += OnBeam;
    }

    protected override void End()
    {
        if (Pipeline != null) Pipeline.Modify -= Mod;
        Combat.BeamHit -= OnBeam;
    }

    protected override void OnRoundReset() => percent.Clear();

    private void OnBeam(Player owner, Player victim, Vector2 dir)
    {
        if (owner == Owner) Smash(victim, dir, 4f); // a beam bumps its victim
    }

    private void Smash(Player enemy, Vector2 dir, float amount)
    {
        var key = GameApi.ViewId(enemy.GetComponent<CharacterData>());
        percent.TryGetValue(key, out var pct);
        // Scale counts only up to 1.6, so one shot adds at most 14.4%.
        pct += amount * Mathf.Min(Scale, 1.6f);
        percent[key] = pct;
        // Example: at 50% the push is 10 + 22.5 = 32.5; the 80 cap is reached from about 155.6%.
        var knock = Mathf.Min(80f, 10f + pct * 0.45f);              // scales with %, capped
        // The small upward lift goes in before normalizing, so the push length stays exactly
        // knock.
        Net.Knock(enemy, ((dir + Vector2.up * 0.15f).normalized) * knock, Owner);
        Fx.Pop(enemy.transform.position + Vector3.up * 2f,
            pct.ToString("0") + "%", Color.Lerp(Color.white, new Color(1f, 0.2f, 0.1f), Mathf.Clamp01(pct / 120f)));
        Sfx.Cue("smash_bros", enemy.transform.position, 0.5f, 0.9f + Mathf.Clamp01(pct / 150f) * 0.5f);
    }

    private void Mod(ShotContext c)
    {
        MmHitWatch.Attach(c.Bullet, Owner, (enemy, dir) => Smash(enemy, dir, 9f)); // each hit: lots of %
    }
}
