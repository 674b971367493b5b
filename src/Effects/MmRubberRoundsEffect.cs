/*
 * Provides MmFlavorEffect a sound id, "BOING" text, Dot icon, salmon tint and pattern 1; it
 * defines no logic.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmRubberRoundsEffect : MmFlavorEffect
{
    protected override string SoundId => "rubber_rounds";
    protected override string Word => "BOING";
    protected override Visuals.Kind Icon => Visuals.Kind.Dot;
    protected override Color Tint => new Color(1f, 0.55f, 0.4f);
    protected override int Pattern => 1;
}
