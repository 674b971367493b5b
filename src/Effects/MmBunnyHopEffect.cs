/*
 * Sets MmFlavorEffect's sound id, "HOP!" text, Puff icon, white tint and pattern 2; nothing else
 * is overridden.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmBunnyHopEffect : MmFlavorEffect
{
    protected override string SoundId => "bunny_hop";
    protected override string Word => "HOP!";
    protected override Visuals.Kind Icon => Visuals.Kind.Puff;
    protected override Color Tint => new Color(1f, 1f, 1f);
    protected override int Pattern => 2;
}
