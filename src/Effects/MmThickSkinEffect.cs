/*
 * Overrides MmFlavorEffect's sound id, "THICK SKIN" text, Dot icon, brown tint and pattern 0;
 * nothing more.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmThickSkinEffect : MmFlavorEffect
{
    protected override string SoundId => "thick_skin";
    protected override string Word => "THICK SKIN";
    protected override Visuals.Kind Icon => Visuals.Kind.Dot;
    protected override Color Tint => new Color(0.7f, 0.5f, 0.3f);
    protected override int Pattern => 0;
}
