/*
 * Declares the fire orbit card's text, tier, yellow theme and two stat lines. On pickup it plays
 * the "fire_orbit" cue at the player's position and then applies MmFireOrbitEffect through
 * MayhemEffect.Apply, with the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 11 seconds three fireballs orbit you, damaging enemies they touch.
    /// </summary>
    public sealed class FireOrbitCard : MayhemCard
    {
        protected override string Id => "fire_orbit";
        protected override string Title => "Fire Orbit";
        /// <summary>
        /// The 11 s period and 8 s orbit time in this text match the "every 11s" stat line. Neither
        /// number appears anywhere else in this code.
        /// </summary>
        protected override string Desc => "Every 11 seconds three fireballs circle you for 8 seconds.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "3", effect: "Fireballs every 11s"),
            Stat(isPositive: true, amount: "7%", effect: "Damage per touch"),
        };

        /// <summary>
        /// Empty: no gun, block or stat modifier values are changed by taking this card.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("fire_orbit", player.transform.position);
            MayhemEffect.Apply<MmFireOrbitEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
