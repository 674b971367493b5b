/*
 * Defines the air strike card's fixed text, tier, color and stat lines, and on pickup plays a cue
 * at the player's position and then passes the player's gun, ammo, data and block to
 * MayhemEffect.Apply with MmAirStrikeEffect. The card adds no gun stat changes of its own.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 12 seconds a line of bombs falls across the enemy.
    /// </summary>
    public sealed class AirStrikeCard : MayhemCard
    {
        protected override string Id => "air_strike";
        protected override string Title => "Air Strike";
        protected override string Desc => "Every 12 seconds a line of bombs falls across your enemy.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// A new array is built on every read. The "6" and "11%" are display strings only: nothing
        /// shown reads them, so editing them changes the card text and not the bombs.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "6", effect: "Bombs every 12s"),
            Stat(isPositive: true, amount: "11%", effect: "Damage each"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("air_strike", player.transform.position);
            MayhemEffect.Apply<MmAirStrikeEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
