/*
 * Gives MmFlavorEffect its cosmetic settings: sound id, "ALL UP!" pop, Star icon, pale gold tint,
 * pattern 1.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmAllStatsUpEffect : MmFlavorEffect
{
    protected override string SoundId => "all_stats_up";
    protected override string Word => "ALL UP!";
    protected override Visuals.Kind Icon => Visuals.Kind.Star;
    protected override Color Tint => new Color(1f, 0.9f, 0.4f);
    protected override int Pattern => 1;
}
