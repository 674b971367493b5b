/*
 * Registers the anvil card's display data, with a blue theme and one stat line. On pickup it plays
 * the "anvil_drop" cue where the player stands and then calls MayhemEffect.Apply for
 * MmAnvilDropEffect with the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 12 seconds an anvil falls on an enemy.
    /// </summary>
    public sealed class AnvilDropCard : MayhemCard
    {
        protected override string Id => "anvil_drop";
        protected override string Title => "Anvil Drop";
        protected override string Desc => "Every 12 seconds an anvil falls on your enemy.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "36%", effect: "Anvil damage every 12s"),
        };

        /// <summary>
        /// Left empty, so taking this card changes no gun or block stats. The only behavior the
        /// card adds is what OnAddCard sets up.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("anvil_drop", player.transform.position);
            MayhemEffect.Apply<MmAnvilDropEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
