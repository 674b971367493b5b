/*
 * Defines the spiral burst card's text, pink theme, Wild tier and two stat lines. Adding the card
 * plays the "spiral_burst" cue at the player and then calls MayhemEffect.Apply for
 * MmSpiralBurstEffect with the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 6th shot also sprays a spiral of stars.
    /// </summary>
    public sealed class SpiralBurstCard : MayhemCard
    {
        protected override string Id => "spiral_burst";
        protected override string Title => "Spiral Burst";
        protected override string Desc => "Every 6th shot sprays a spiral of stars.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        /// <summary>
        /// Fourteen stars at 4% each would total 56% per burst if every star hit. The "every 6th
        /// shot" count is text and is not read by any code here.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "14", effect: "Stars every 6th shot"),
            Stat(isPositive: true, amount: "4%", effect: "Damage each"),
        };

        /// <summary>
        /// No gun changes are made, so the normal shots stay exactly as they were before the card.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("spiral_burst", player.transform.position);
            MayhemEffect.Apply<MmSpiralBurstEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
