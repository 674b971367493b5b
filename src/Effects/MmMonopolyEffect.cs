using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

// Monopoly — every 5th volley, roll 2d6 to move round a 12-square board: each
// property adds +5% damage (capped at +60%), Jail cuts damage 30% for 2 volleys,
// Tax loses a property, GO heals 15%, Chance rolls one of three outcomes.
public sealed class MmMonopolyEffect : MayhemEffect
{
    private const int Squares = 12;
    // deterministic ring: 0 GO, 1 Property, 2 Chance, 3 Jail, 4 Tax
    private static readonly int[] Board = { 0, 1, 1, 2, 1, 3, 1, 1, 4, 1, 2, 1 };
    private int pos, props, shots, rolls, jail;
    private float bonus = 1f; // Chance: x2 on the rolling volley

    protected override void Begin() => Pipeline.Modify += Mod;
    protected override void End() { if (Pipeline != null) Pipeline.Modify -= Mod; }

    private void Mod(ShotContext c)
    {
        if (c.FirstInVolley)
        {
            // Counted down as each volley starts, before a roll, so Jail and the x2 bonus cover
            // every shot of the rolling volley, and Jail also the next one.
            if (jail > 0) jail--;
            bonus = 1f;
        }
        // Only the first shot of a volley advances the count, so the dice roll every 5th volley,
        // before this shot's multiplier is built.
        if (c.FirstInVolley && ++shots % 5 == 0) Roll();
        // Example: 4 properties at Scale 1 give 1.2x; the +60% cap is reached at 12 properties, or
        // at 8 with Scale 1.5.
        var m = (1f + Mathf.Min(0.6f, 0.05f * props * Mathf.Min(Scale, 1.5f))) * bonus;
        if (jail > 0) m *= 0.7f;
        if (!Mathf.Approximately(m, 1f)) c.DamageMult *= m;
    }

    private void Roll()
    {
        var seed = GameApi.ViewId(Data) * 9181;
        // Seeded only from view id, roll count and Fight, so clients that agree on these roll the
        // same dice.
        var rng = Rand.Make(seed + ++rolls * 211 + Fight * 7);
        var roll = rng.Next(1, 7) + rng.Next(1, 7);
        pos = (pos + roll) % Squares;
        var at = Pipeline.Muzzle + Vector3.up * 1f;
        string text;
        var tint = new Color(1f, 0.9f, 0.4f);
        switch (Board[pos])
        {
            case 0:
                text = "GO! +15% HP";
                if (GameApi.IsOwner(Data)) GameApi.HealPct(Owner, 15f);
                break;
            case 1:
                props = Mathf.Min(Squares, props + 1);
                text = "PROPERTY x" + props;
                break;
            case 2:
                var pick = rng.Next(3);
                if (pick == 0) { bonus = 2f; text = "CHANCE: x2 SHOT"; }
                else if (pick == 1) { text = "CHANCE: +10% HP"; if (GameApi.IsOwner(Data)) GameApi.HealPct(Owner, 10f); }
                else { props = Mathf.Max(0, props - 1); text = "CHANCE: SOLD ONE"; tint = new Color(1f, 0.5f, 0.4f); }
                break;
            case 3:
                jail = 2; text = "JAIL!"; tint = new Color(1f, 0.5f, 0.4f);
                break;
            default:
                props = Mathf.Max(0, props - 1); text = "TAX"; tint = new Color(1f, 0.5f, 0.4f);
                break;
        }
        Fx.Pop(at, "(" + roll + ") " + text, tint);
        Sfx.Cue("monopoly", Pipeline.Muzzle, 0.5f, 1f);
    }
}
