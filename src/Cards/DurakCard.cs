/*
 * Holds the card data for the trump-suit card: id "durak", the title, description, Wild tier and
 * blue theme. Taking the card plays the "durak" cue at the player and then passes the player's
 * gun, ammo, data and block to MayhemEffect.Apply for MmDurakEffect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// A trump suit is picked for every fight. Shots of that suit hit very hard.
    /// </summary>
    public sealed class DurakCard : MayhemCard
    {
        protected override string Id => "durak";
        protected override string Title => "Durak";
        protected override string Desc => "A trump suit is picked for every fight. Shots of that suit hit very hard.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        /// <summary>
        /// Two positive lines: a 25% trump chance and +150% trump damage. As with every stat here,
        /// the numbers are text only and are not read by any shown code.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "25%", effect: "Trump chance"),
            Stat(isPositive: true, amount: "+150%", effect: "Trump damage"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue key is a separate literal that matches Id. Renaming Id would leave this
            // string unchanged.
            Sfx.Cue("durak", player.transform.position);
            MayhemEffect.Apply<MmDurakEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
