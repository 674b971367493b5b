/*
 * Declares the tesla coil card's text, cold-blue theme, tier and three stat lines. On pickup it
 * plays the "tesla_coil" cue at the player's position and then applies MmTeslaCoilEffect through
 * MayhemEffect.Apply, giving it the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Block to zap up to three enemies nearby.
    /// </summary>
    public sealed class TeslaCoilCard : MayhemCard
    {
        protected override string Id => "tesla_coil";
        protected override string Title => "Tesla Coil";
        protected override string Desc => "Block to zap up to three enemies nearby.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        /// <summary>
        /// Three targets at 9% each would give at most 27% per block, by the text alone. The 5 s
        /// cooldown is the only line flagged negative.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "3", effect: "Targets on block"),
            Stat(isPositive: true, amount: "9%", effect: "Damage each"),
            Stat(isPositive: false, amount: "5s", effect: "Cooldown"),
        };

        /// <summary>
        /// No stat changes here; whatever the block does comes only from the effect added in
        /// OnAddCard.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("tesla_coil", player.transform.position);
            MayhemEffect.Apply<MmTeslaCoilEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
