using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The black hole and the every-5th-shot count live in SingularityEffect. The "5" and "5%"
    /// shown on the card are text and are not read here.
    /// </summary>
    public sealed class SingularityCard : MayhemCard
    {
        protected override string Id => "singularity";
        protected override string Title => "Singularity";
        protected override string Desc => "Every 5th shot fires a black hole that eats enemy bullets, chews on anyone nearby and collapses in an explosion.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Shots per black hole", "5"), Stat(true, "Damage per tick", "5%") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("singularity", player.transform.position);
            // Apply is called again for each copy, because allowMultiple is left unchanged.
            Effects.MayhemEffect.Apply<Effects.SingularityEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
