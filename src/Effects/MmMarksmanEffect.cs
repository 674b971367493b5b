/*
 * Configures MmFlavorEffect with sound id, "STEADY" text, Ring icon, white tint and pattern 3;
 * nothing else.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmMarksmanEffect : MmFlavorEffect
{
    protected override string SoundId => "marksman";
    protected override string Word => "STEADY";
    protected override Visuals.Kind Icon => Visuals.Kind.Ring;
    protected override Color Tint => new Color(1f, 1f, 1f);
    protected override int Pattern => 3;
}
