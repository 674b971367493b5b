/*
 * Defines the Campfire card, a Wild-tier yellow card that makes no base stat changes in SetupCard.
 * On pickup it plays its sound cue at the player's position and passes the player's gun, ammo,
 * data and block to MayhemEffect.Apply with CampfireEffect.
 */
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class CampfireCard : MayhemCard
    {
        protected override string Id => "campfire";
        protected override string Title => "Campfire";
        protected override string Desc => "Block to light a campfire. Standing next to it heals you, anyone else gets burned.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        /// <summary>
        /// These percentages and the duration are literal strings, not read from the effect or any
        /// tuning value.
        /// </summary>
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Heal per second", "5%"), Stat(true, "Burn damage", "4%"), Stat(true, "Lasts", "8s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("campfire", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.CampfireEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
