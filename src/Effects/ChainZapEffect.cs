/*
 * Fires a two-link lightning chain from the gun after every few volleys while the effect is
 * active. Begin and End add and remove the AfterVolley handler, and count resets each round. The
 * first target is the enemy nearest the gun within 16 units; the second is the other enemy nearest
 * that first target within 9. Beams and sound play on every instance, but damage is applied only
 * where IsOwner(Data) holds.
 */
using System.Linq;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class ChainZapEffect : MayhemEffect
{
    private const float Range = 16f;
    private const float Hop = 9f;
    private static readonly Color Blue = new Color(0.6f, 0.85f, 1f);

    private int count;

    protected override void Begin() => Pipeline.AfterVolley += OnVolley;
    protected override void End()
    {
        if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
    }

    protected override void OnRoundReset() => count = 0;

    private void OnVolley()
    {
        // Fires every max(2, 4 - Stacks) volleys: every 3rd at one stack, every 2nd from two
        // stacks up. While dead the counter doesn't advance.
        if (Dead || ++count < Mathf.Max(2, 4 - Stacks)) return;
        count = 0;
        Vector3 gun = Pipeline.GunPosition;
        Player first = null, second = null;
        // The starting bests act as range limits, so targets beyond 16 or 9 units are never
        // picked.
        float best = Range, best2 = Hop;
        var players = GameApi.Players();
        foreach (var p in players)
        {
            if (!GameApi.IsEnemy(Owner, p)) continue;
            float d = Vector2.Distance(p.transform.position, gun);
            if (d < best) { best = d; first = p; }
        }
        if (first == null) return;
        foreach (var p in players)
        {
            if (p == first || !GameApi.IsEnemy(Owner, p)) continue;
            float d = Vector2.Distance(p.transform.position, first.transform.position);
            if (d < best2) { best2 = d; second = p; }
        }
        Zap(gun, first.transform.position);
        if (second != null) Zap(first.transform.position, second.transform.position);
        Sfx.Cue("chain_zap", gun, 0.5f);
        if (!GameApi.IsOwner(Data)) return;
        // 9 times Scale capped at 1.8, times the Sky synergy; with Scale 2 and a multiplier of 1
        // that gives 16.2, and the second target takes 70%, 11.34.
        float dmg = 9f * Mathf.Min(Scale, 1.8f) * Synergy.Mult(Owner, Theme.Sky);
        GameApi.DamagePct(first, dmg, first.transform.position - gun, Owner);
        if (second != null)
            GameApi.DamagePct(second, dmg * 0.7f, second.transform.position - first.transform.position, Owner);
    }

    /// <summary>
    /// Draws five segments; the four inner points are jittered by up to 0.5 on x and y, and the
    /// last lands exactly on b. Each segment gets a wide blue beam and a narrow white core.
    /// </summary>
    internal static void Zap(Vector3 a, Vector3 b)
    {
        var prev = a;
        for (int i = 1; i <= 5; i++)
        {
            var p = i == 5 ? b : Vector3.Lerp(a, b, i / 5f) +
                new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0);
            Vfx.Beam(prev, p, new Color(Blue.r, Blue.g, Blue.b, 0.9f), 0.5f, 0.2f);
            Vfx.Beam(prev, p, new Color(1f, 1f, 1f, 0.9f), 0.2f, 0.15f);
            prev = p;
        }
        Vfx.Burst(b, Kind.Star, Blue, 5, 6f, 0.3f, 0.5f, 0f);
    }
}
