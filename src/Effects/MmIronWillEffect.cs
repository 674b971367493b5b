/*
 * Provides MmFlavorEffect with sound id, "IRON WILL" text, Dot icon, pale steel-blue tint and
 * pattern 0.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmIronWillEffect : MmFlavorEffect
{
    protected override string SoundId => "iron_will";
    protected override string Word => "IRON WILL";
    protected override Visuals.Kind Icon => Visuals.Kind.Dot;
    protected override Color Tint => new Color(0.7f, 0.8f, 0.95f);
    protected override int Pattern => 0;
}
