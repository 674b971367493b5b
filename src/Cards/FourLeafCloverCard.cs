/*
 * Defines the Four-Leaf Clover card. SetupCard is empty. OnAddCard cues the card's sound at the
 * player and attaches CloverEffect through MayhemEffect.Apply, leaving the crit behaviour to that
 * effect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: lucky crits.</summary>
    public sealed class FourLeafCloverCard : MayhemCard
    {
        protected override string Id { get { return "four_leaf_clover"; } }
        protected override string Title { get { return "Four-Leaf Clover"; } }
        protected override string Desc { get { return "One shot in eight is a lucky crit for more than double damage."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }

        /// <summary>
        /// 12.5% is one in eight, matching Desc. Both lines are text only, and nothing in this
        /// class passes them to CloverEffect.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Crit chance", "12.5%"),
            Stat(true, "Crit damage", "+120%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name is the same string as Id.
            Sfx.Cue("four_leaf_clover", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<CloverEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
