/*
 * Describes the hailstorm card to the card system and, when it is added, cues the "hailstorm"
 * sound at the player before calling MayhemEffect.Apply for MmHailstormEffect. The call gets the
 * player's gun, ammo, data and block, and SetupCard changes no stats.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every few seconds a hail of ice rains down on enemies.
    /// </summary>
    public sealed class HailstormCard : MayhemCard
    {
        protected override string Id => "hailstorm";
        protected override string Title => "Hailstorm";
        protected override string Desc => "Every 9 seconds a hail of ice rains down on your enemies.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        /// <summary>
        /// Sixteen stones at 5% each would add up to 80% if all of them landed. The period "9s"
        /// here and "9 seconds" in Desc are written separately, so both need editing together.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "16", effect: "Hailstones every 9s"),
            Stat(isPositive: true, amount: "5%", effect: "Damage each"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("hailstorm", player.transform.position);
            MayhemEffect.Apply<MmHailstormEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
