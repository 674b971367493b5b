using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// ZapShotEffect only changes the look: each bullet is hidden behind an electric arc and each
    /// volley crackles at the muzzle. The stat lines come from SetupCard alone. The title holds
    /// the "zap" fragment that Synergy counts for the Sky theme.
    /// </summary>
    public sealed class ZapCard : MayhemCard
    {
        protected override string Id => "zap";
        protected override string Title => "Zap";
        protected override string Desc => "Every shot leaves the gun as a crackling arc of electricity.";
        protected override Tier Level => Tier.Mild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Bullet speed", "+40%"), Stat(true, "Damage", "+10%") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.4 is the +40% bullet speed line and 1.1 the +10% damage line.
            gun.projectileSpeed = 1.4f;
            gun.damage = 1.1f;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("zap", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.ZapShotEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
