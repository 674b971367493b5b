/*
 * Defines the Mine Layer card, a Wild-tier yellow card with no base stat changes. On pickup it
 * plays its sound cue at the player and applies MineLayerEffect through MayhemEffect.Apply.
 */
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class MineLayerCard : MayhemCard
    {
        protected override string Id => "mine_layer";
        protected override string Title => "Mine Layer";
        protected override string Desc => "Blocking drops a mine at your feet. It arms after a moment and blows up when an enemy walks close.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        /// <summary>
        /// Literal display text; the damage and mine limit are not read from any value in this
        /// file.
        /// </summary>
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Mine damage", "24%"), Stat(true, "Mines at once", "3") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("mine_layer", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MineLayerEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
