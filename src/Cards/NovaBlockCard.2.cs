using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The shockwave lives in NovaBlockEffect. The damage and cooldown shown here are label text,
    /// so any change to them must be made in the effect too.
    /// </summary>
    public sealed class NovaBlockCard : MayhemCard
    {
        protected override string Id => "nova_block";
        protected override string Title => "Nova Block";
        protected override string Desc => "Blocking sends out a shockwave that hurts and pushes everyone around you away.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Shockwave damage", "8%"), Stat(false, "Cooldown", "5s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("nova_block", player.transform.position);
            // Runs on each pick, because copies are not limited.
            Effects.MayhemEffect.Apply<Effects.NovaBlockEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
