/*
 * Defines the bladestorm card's text, tier, cold-blue theme and stat list. When the card is added,
 * it cues the "bladestorm" sound at the player and then calls MayhemEffect.Apply for
 * MmBladestormEffect with the player's gun, ammo, data and block. SetupCard leaves every gun stat
 * as it is.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Block to throw a ring of blades flying outwards.
    /// </summary>
    public sealed class BladestormCard : MayhemCard
    {
        protected override string Id => "bladestorm";
        protected override string Title => "Bladestorm";
        protected override string Desc => "Block to send a ring of blades flying outwards.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        /// <summary>
        /// Ten blades at 6% each would total 60% if every blade hit, but that sum is only implied
        /// by the text. The cooldown line is the one marked as a drawback.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "10", effect: "Blades on block"),
            Stat(isPositive: true, amount: "6%", effect: "Damage each"),
            Stat(isPositive: false, amount: "5s", effect: "Cooldown"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("bladestorm", player.transform.position);
            MayhemEffect.Apply<MmBladestormEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
