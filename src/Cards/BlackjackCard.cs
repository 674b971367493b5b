/*
 * Describes the blackjack card for the card screen and connects it to MmBlackjackEffect. The
 * drawing, 21, bust and stand rules appear here only as Desc text. On pickup, OnAddCard plays the
 * "blackjack" cue at the player and then applies the effect with the player's gun, ammo, data and
 * block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Blackjack. Each shot draws a card. Reach 21 for a triple shot,
    /// go over and your shot is weak. You can stand on 17 or more.
    /// </summary>
    public sealed class BlackjackCard : MayhemCard
    {
        protected override string Id => "blackjack";
        protected override string Title => "Blackjack";
        protected override string Desc => "Every shot draws a card. Reach 21 for a triple shot, go over and your shot is weak. Block to stand on 17 or more.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.TechWhite;
        /// <summary>
        /// There are three outcome lines: +200% on 21, -50% on a bust (flagged negative), and +80%
        /// after standing. These are display strings with no link to any value in code here.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "+200%", effect: "Damage on 21"),
            Stat(isPositive: false, amount: "-50%", effect: "Damage on bust"),
            Stat(isPositive: true, amount: "+80%", effect: "Damage after standing"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("blackjack", player.transform.position);
            MayhemEffect.Apply<MmBlackjackEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
