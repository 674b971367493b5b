/*
 * Supplies the sun beam card's title, description, Wild tier, yellow theme and single damage line.
 * When a player takes it, OnAddCard cues the "sun_beam" sound at that player and passes the
 * player's gun, ammo, data and block to MayhemEffect.Apply for MmSunBeamEffect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 10 seconds a beam of sunlight burns where an enemy is standing.
    /// </summary>
    public sealed class SunBeamCard : MayhemCard
    {
        protected override string Id => "sun_beam";
        protected override string Title => "Sun Beam";
        protected override string Desc => "Every 10 seconds a beam of sunlight burns where your enemy stands.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        /// <summary>
        /// One positive line: 30% every 10 s, matching the period in Desc. Both are typed
        /// separately, so a change to one leaves the other as it was.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "30%", effect: "Sun damage every 10s"),
        };

        /// <summary>
        /// Empty, so taking the card leaves the player's gun and block values unchanged.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("sun_beam", player.transform.position);
            MayhemEffect.Apply<MmSunBeamEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
