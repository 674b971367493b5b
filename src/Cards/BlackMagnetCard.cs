/*
 * Supplies the black magnet card's fixed display data: title, description, tier, purple theme and
 * three stat lines. When a player takes the card, OnAddCard plays the matching cue at that player
 * and passes the player's gun, ammo, data and block into MayhemEffect.Apply for
 * MmBlackMagnetEffect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Block to pull every enemy close.
    /// </summary>
    public sealed class BlackMagnetCard : MayhemCard
    {
        protected override string Id => "black_magnet";
        protected override string Title => "Black Magnet";
        protected override string Desc => "Block to pull every enemy close.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        /// <summary>
        /// The lines show in this order: range, damage, then cooldown flagged as negative. The "10"
        /// has no unit in its text.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "10", effect: "Pull range"),
            Stat(isPositive: true, amount: "4%", effect: "Damage"),
            Stat(isPositive: false, amount: "6s", effect: "Cooldown"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("black_magnet", player.transform.position);
            // The same block object given to OnAddCard is passed on, so the effect gets the
            // player's own block component.
            MayhemEffect.Apply<MmBlackMagnetEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
