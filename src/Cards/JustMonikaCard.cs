/*
 * Supplies the display data for the glitch card: id "just_monika", pink theme, Wild tier and one
 * damage line. On pickup it plays the matching cue at the player and then passes the player's gun,
 * ammo, data and block to MayhemEffect.Apply for MmJustMonikaEffect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 10 seconds everything glitches: enemy bullets vanish and the
    /// enemy takes damage.
    /// </summary>
    public sealed class JustMonikaCard : MayhemCard
    {
        protected override string Id => "just_monika";
        protected override string Title => "Just Monika";
        /// <summary>
        /// The bullet removal and damage described here are text only. The card's one stat line
        /// mentions only the 9% damage.
        /// </summary>
        protected override string Desc => "Every 10 seconds everything glitches: enemy bullets are deleted and the enemy takes damage.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "9%", effect: "Damage every 10s"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The sound is cued before the effect is applied, and both happen once each time the
            // card is added.
            Sfx.Cue("just_monika", player.transform.position);
            MayhemEffect.Apply<MmJustMonikaEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
