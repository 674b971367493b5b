/*
 * Configures MmFlavorEffect with sound id, "PSSSHT!" pop text, Drop icon, cyan tint and pattern 2;
 * purely cosmetic settings.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MmEnergyDrinkEffect : MmFlavorEffect
{
    protected override string SoundId => "energy_drink";
    protected override string Word => "PSSSHT!";
    protected override Visuals.Kind Icon => Visuals.Kind.Drop;
    protected override Color Tint => new Color(0.4f, 0.9f, 1f);
    protected override int Pattern => 2;
}
