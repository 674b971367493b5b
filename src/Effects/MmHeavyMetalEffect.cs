/*
 * Overrides only MmFlavorEffect's cosmetic values: sound id, "HEAVY METAL" text, Star icon, red
 * tint and pattern 3.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmHeavyMetalEffect : MmFlavorEffect
{
    protected override string SoundId => "heavy_metal";
    protected override string Word => "HEAVY METAL";
    protected override Visuals.Kind Icon => Visuals.Kind.Star;
    protected override Color Tint => new Color(1f, 0.25f, 0.2f);
    protected override int Pattern => 3;
}
