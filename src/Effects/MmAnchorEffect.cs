/*
 * Supplies MmFlavorEffect with sound id, "ANCHORED" text, Dot icon, blue tint and pattern 0; no
 * logic of its own.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmAnchorEffect : MmFlavorEffect
{
    protected override string SoundId => "anchor";
    protected override string Word => "ANCHORED";
    protected override Visuals.Kind Icon => Visuals.Kind.Dot;
    protected override Color Tint => new Color(0.4f, 0.6f, 1f);
    protected override int Pattern => 0;
}
