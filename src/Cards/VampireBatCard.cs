/*
 * Describes the vampire bat card's text, purple theme, tier and two stat lines. When it is added,
 * it cues "vampire_bat" at the player's position and then passes the player's gun, ammo, data and
 * block to MayhemEffect.Apply for MmVampireBatEffect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every few seconds a bat bites an enemy and heals you.
    /// </summary>
    public sealed class VampireBatCard : MayhemCard
    {
        protected override string Id => "vampire_bat";
        protected override string Title => "Vampire Bat";
        protected override string Desc => "Every 8 seconds a bat bites your enemy and heals you.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        /// <summary>
        /// The heal line (24%) is four times the bite damage line (6%). Both are display strings,
        /// so changing either one alters the card text only.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "6%", effect: "Bat damage every 8s"),
            Stat(isPositive: true, amount: "24%", effect: "Heal per bite"),
        };

        /// <summary>
        /// Empty, so health and gun values are unchanged by the card itself.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("vampire_bat", player.transform.position);
            MayhemEffect.Apply<MmVampireBatEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
