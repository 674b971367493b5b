using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The single-round clip, the 12-unit sight and the 0.4s hover all live in HomingBirdEffect
    /// and HomingBirdBullet. The stat lines are display text and must match them by hand. The
    /// title holds the "homing" fragment that Synergy counts for the Swarm theme.
    /// </summary>
    public sealed class HomingBirdCard : MayhemCard
    {
        protected override string Id => "homing_bird";
        protected override string Title => "Homing Bird";
        protected override string Desc => "Your clip holds a single bird. It flies until it sees an enemy, hovers for a moment, then dives at the nearest one.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.TechWhite;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Dives at enemies within", "12"), Stat(false, "Hover before the dive", "0.4s"), Stat(false, "Ammo", "1") };
        /// <summary>
        /// No base stats. The clip is cut to one round by the effect and given back when it ends.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("homing_bird", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.HomingBirdEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
