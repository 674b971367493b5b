/*
 * Hands MmFlavorEffect its sound id, "FANGS OUT" text, Drop icon, crimson tint and pattern 3; no
 * logic here.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmLeechFangEffect : MmFlavorEffect
{
    protected override string SoundId => "leech_fang";
    protected override string Word => "FANGS OUT";
    protected override Visuals.Kind Icon => Visuals.Kind.Drop;
    protected override Color Tint => new Color(0.9f, 0.2f, 0.35f);
    protected override int Pattern => 3;
}
