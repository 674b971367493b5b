/*
 * Holds the axe throw card's text, tier, brown theme and two stat lines. Its add hook cues the
 * "axe_throw" sound at the player and then applies MmAxeThrowEffect through MayhemEffect.Apply,
 * handing over the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Block to throw an axe that flies out and comes back.
    /// </summary>
    public sealed class AxeThrowCard : MayhemCard
    {
        protected override string Id => "axe_throw";
        protected override string Title => "Axe Throw";
        protected override string Desc => "Block to throw an axe. It flies out and comes back.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.NatureBrown;
        /// <summary>
        /// The cooldown line is marked isPositive: false so the card shows it as a drawback. Both
        /// amounts are plain text that nothing here reads back, so changing "4s" does not change
        /// any real cooldown.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "14%", effect: "Axe damage per pass"),
            Stat(isPositive: false, amount: "4s", effect: "Cooldown"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("axe_throw", player.transform.position);
            MayhemEffect.Apply<MmAxeThrowEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
