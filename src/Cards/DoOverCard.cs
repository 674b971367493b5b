/*
 * Supplies the Do-Over card's display data: id, title, description, tier, theme color and stat
 * rows. When the card is added, it passes the player with its gun, ammo, data and block to
 * MayhemEffect.Apply, typed as DoOverEffect.
 */
using MildMayhem.Effects;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Do-Over (Uncommon) — block to rewind your own position 3s and heal 20%.</summary>
    public sealed class DoOverCard : MayhemCard
    {
        protected override string Id => "do_over";
        protected override string Title => "Do-Over";
        protected override string Desc => "Block to rewind: you jump back to where you stood 3 seconds ago and heal a bit.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        /// <summary>
        /// Builds a new array on each read. These rows are display text only, and DoOverEffect's
        /// own constants set the actual values.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Rewind", "3 seconds"), Stat(true, "Heal", "20% health"), Stat(false, "Cooldown", "8s")
        };

        /// <summary>
        /// Left empty because the card changes no base stats; all its behaviour comes from the
        /// effect added in OnAddCard.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MayhemEffect.Apply<DoOverEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
