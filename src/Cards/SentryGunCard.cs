/*
 * Describes the sentry gun card's text, white theme, tier and stat lines. On pickup it plays the
 * "sentry_gun" cue at the player's position and then hands the player's gun, ammo, data and block
 * to MayhemEffect.Apply for MmSentryGunEffect. SetupCard leaves gun stats alone.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every few seconds you drop a turret that shoots at enemies for a while.
    /// </summary>
    public sealed class SentryGunCard : MayhemCard
    {
        protected override string Id => "sentry_gun";
        protected override string Title => "Sentry Gun";
        /// <summary>
        /// The 12 s period and 8 s turret time match the first stat line. If all of these hold,
        /// there are 4 s between one turret ending and the next one appearing.
        /// </summary>
        protected override string Desc => "Every 12 seconds you drop a turret that shoots for 8 seconds.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.TechWhite;
        /// <summary>
        /// The 3.5% per shot is text; no fire rate is shown, so the total damage per turret cannot
        /// be worked out here.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "8s", effect: "Turret time every 12s"),
            Stat(isPositive: true, amount: "3.5%", effect: "Damage per shot"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("sentry_gun", player.transform.position);
            MayhemEffect.Apply<MmSentryGunEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
