/*
 * Fires a ring of confetti bolts each time the owner blocks, while alive and in an active battle.
 * The handler is stored so End can remove the same delegate. The random generator is seeded from
 * the view ID and the pop count, so a given pop gets the same offset and speeds wherever it is
 * computed. Each piece is a Bolt with light gravity, a 0.9 s life, a trail and ground impact after
 * 0.12 s.
 */
using System;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class PartyPopperEffect : MayhemEffect
{
    private const int Pieces = 12;
    private const float Damage = 15f;

    private static readonly Color[] Palette = new[]
    {
        new Color(1f, 0.35f, 0.45f), new Color(1f, 0.85f, 0.25f), new Color(0.35f, 0.85f, 1f),
        new Color(0.5f, 1f, 0.5f), new Color(0.85f, 0.5f, 1f), new Color(1f, 0.6f, 0.2f),
    };

    private Action<BlockTrigger.BlockTriggerType> handler;
    private int pops;

    protected override void Begin()
    {
        handler = _ => Pop();
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    private void Pop()
    {
        if (Dead || !BattleActive) return;
        var at = Owner.transform.position + Vector3.up * 0.5f;
        int seed = GameApi.ViewId(Data) * 6329;
        int n = ++pops;
        var rnd = Rand.Make(seed + n * 911);
        // 12 pieces, plus 4 with more than one stack, plus 2 per Multishot extra up to 3; at most
        // 22.
        int count = Pieces + (Stacks > 1 ? 4 : 0) + 2 * Mathf.Min(Synergy.Extra(Owner, Theme.Multishot), 3);
        float dmg = Damage * Mathf.Min(Scale, 1.8f);
        // Rotates the whole ring by a random amount within one gap; with 12 pieces the gap is 30
        // degrees.
        float offset = (float)rnd.NextDouble() * 360f / count;
        for (int i = 0; i < count; i++)
        {
            float a = (offset + i * 360f / count) * Mathf.Deg2Rad;
            // Each piece gets its own speed between 11 and 16.
            float s = 11f + (float)rnd.NextDouble() * 5f;
            var vel = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
            // Colours cycle through the six palette entries.
            var col = Palette[i % Palette.Length];
            var b = Bolt.Spawn(Owner, at, vel * s, dmg, 0.9f, Kind.Star, col, 0.9f, gravity: 2.5f, radius: 0.85f, groundDelay: 0.12f);
            b.WithTrail(Kind.Dot, new Color(col.r, col.g, col.b, 0.6f), 0.35f);
        }
        // The white burst always uses the base 12 pieces, whatever count is.
        Vfx.Burst(at, Kind.Star, Color.white, Pieces, 9f, 0.7f, 0.8f, 5f);
        Vfx.Ring(at, new Color(1f, 0.9f, 0.4f, 0.9f), 4f, 0.35f);
        Sfx.Cue("party_popper", at, 0.7f);
        Fx.Pop(at + Vector3.up * 1.4f, "POP!", new Color(1f, 0.85f, 0.3f));
    }
}
