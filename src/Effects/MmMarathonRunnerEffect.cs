/*
 * Gives MmFlavorEffect a sound id, "RUN!" text, Puff icon, green tint and pattern 2; no behaviour
 * is added here.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmMarathonRunnerEffect : MmFlavorEffect
{
    protected override string SoundId => "marathon_runner";
    protected override string Word => "RUN!";
    protected override Visuals.Kind Icon => Visuals.Kind.Puff;
    protected override Color Tint => new Color(0.5f, 1f, 0.5f);
    protected override int Pattern => 2;
}
