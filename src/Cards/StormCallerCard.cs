/*
 * Defines the Storm Caller card, a Wild-tier blue card with no base stat changes. On pickup it
 * plays its sound cue at the player's position and applies StormCallerEffect through
 * MayhemEffect.Apply. The damage and cooldown shown on the card are fixed text in StatList.
 */
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class StormCallerCard : MayhemCard
    {
        protected override string Id => "storm_caller";
        protected override string Title => "Storm Caller";
        protected override string Desc => "Blocking calls a lightning strike down on your nearest enemy.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Lightning damage", "28%"), Stat(false, "Cooldown", "7s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("storm_caller", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.StormCallerEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
