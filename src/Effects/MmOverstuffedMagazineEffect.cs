/*
 * Supplies MmFlavorEffect's sound id, "STUFFED" text, Dot icon, amber tint and pattern 1; it
 * overrides no behaviour at all.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmOverstuffedMagazineEffect : MmFlavorEffect
{
    protected override string SoundId => "overstuffed_magazine";
    protected override string Word => "STUFFED";
    protected override Visuals.Kind Icon => Visuals.Kind.Dot;
    protected override Color Tint => new Color(1f, 0.8f, 0.2f);
    protected override int Pattern => 1;
}
