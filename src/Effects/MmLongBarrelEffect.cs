/*
 * Sets only MmFlavorEffect's presentation: sound id, "LONG BARREL" text, Star icon, light blue
 * tint and pattern 0.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmLongBarrelEffect : MmFlavorEffect
{
    protected override string SoundId => "long_barrel";
    protected override string Word => "LONG BARREL";
    protected override Visuals.Kind Icon => Visuals.Kind.Star;
    protected override Color Tint => new Color(0.5f, 0.9f, 1f);
    protected override int Pattern => 0;
}
