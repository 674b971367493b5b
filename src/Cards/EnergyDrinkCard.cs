using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Stat-only card with a flavour effect. The three stat lines mirror SetupCard, so change
    /// value and text together. The title holds the "energy drink" fragment that Synergy counts
    /// for the Mobility theme.
    /// </summary>
    public sealed class EnergyDrinkCard : MayhemCard
    {
        protected override string Id => "energy_drink";
        protected override string Title => "Energy Drink";
        protected override string Desc => "One can and you can't sit still. You move and shoot faster, but your heart is racing.";
        protected override Tier Level => Tier.Mild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Move speed", "+20%"), Stat(true, "Fire rate", "+11%"), Stat(false, "Health", "-10%") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.2 is the +20% move speed line. attackSpeed 0.9 gives 1 / 0.9 ≈ 1.11 times the
            // shots (+11% fire rate), and 0.9 keeps 90% of health (-10%).
            statModifiers.movementSpeed = 1.2f;
            gun.attackSpeed = 0.9f;
            statModifiers.health = 0.9f;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("energy_drink", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmEnergyDrinkEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
