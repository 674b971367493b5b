/*
 * Gives the Monopoly card its display data and connects it to MmMonopolyEffect. The dice, board
 * and property rules exist here only in the summary and Desc text. Adding the card plays the
 * "monopoly" cue at the player and then passes the player's gun, ammo, data and block to
 * MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Mayhem Monopoly. Every 5th shot you roll the dice and move on the
    /// board. Reaching a property makes your shots stronger.
    /// </summary>
    public sealed class MonopolyCard : MayhemCard
    {
        protected override string Id => "monopoly";
        protected override string Title => "Monopoly";
        protected override string Desc => "Every 5th shot you roll the dice and move on the board. Properties make your shots stronger.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        /// <summary>
        /// At +5% per property, the +60% cap would be reached after 12 properties. That ratio is
        /// implied only by these strings; the "5 shots" roll interval is also plain text.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "+5%", effect: "Damage per property"),
            Stat(isPositive: true, amount: "+60%", effect: "Max damage"),
            Stat(isPositive: true, amount: "5 shots", effect: "Roll every"),
        };

        /// <summary>
        /// Nothing is set here, so the bonuses in the stat list are not applied as gun multipliers
        /// at setup.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("monopoly", player.transform.position);
            MayhemEffect.Apply<MmMonopolyEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
