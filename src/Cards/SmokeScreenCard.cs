/*
 * Holds the smoke screen card's fixed display data and, when the card is added, cues
 * "smoke_screen" at the player before applying MmSmokeScreenEffect through MayhemEffect.Apply with
 * the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Block to make a cloud that eats enemy bullets for a while.
    /// </summary>
    public sealed class SmokeScreenCard : MayhemCard
    {
        protected override string Id => "smoke_screen";
        protected override string Title => "Smoke Screen";
        protected override string Desc => "Block to make a cloud that eats enemy bullets.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        /// <summary>
        /// The lines show a 4.5 s smoke time and an 8 s cooldown marked as a drawback. Taken as
        /// written, the cloud would last just over half the cooldown, but both values are display
        /// text only.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "4.5s", effect: "Smoke time"),
            Stat(isPositive: false, amount: "8s", effect: "Cooldown"),
        };

        /// <summary>
        /// Empty, so neither gun nor block stats change when this card is taken.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("smoke_screen", player.transform.position);
            MayhemEffect.Apply<MmSmokeScreenEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
