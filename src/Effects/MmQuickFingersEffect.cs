/*
 * Sets MmFlavorEffect's sound id, "QUICK!" text, Dot icon, yellow tint and pattern 2; cosmetic
 * values only.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmQuickFingersEffect : MmFlavorEffect
{
    protected override string SoundId => "quick_fingers";
    protected override string Word => "QUICK!";
    protected override Visuals.Kind Icon => Visuals.Kind.Dot;
    protected override Color Tint => new Color(1f, 0.9f, 0.3f);
    protected override int Pattern => 2;
}
