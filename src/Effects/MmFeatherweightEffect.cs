/*
 * Feeds MmFlavorEffect a sound id, "FEATHER" text, Puff icon, pink tint and pattern 2; it adds no
 * behaviour of its own.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmFeatherweightEffect : MmFlavorEffect
{
    protected override string SoundId => "featherweight";
    protected override string Word => "FEATHER";
    protected override Visuals.Kind Icon => Visuals.Kind.Puff;
    protected override Color Tint => new Color(1f, 0.7f, 0.9f);
    protected override int Pattern => 2;
}
