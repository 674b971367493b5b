using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The 7-unit reach, the 3s cooldown and the 4% heal per bullet capped at 20% live in
    /// BulletEaterEffect; the stat lines repeat them by hand. The title holds the "bullet eater"
    /// fragment that Synergy counts for the Guard theme.
    /// </summary>
    public sealed class BulletEaterCard : MayhemCard
    {
        protected override string Id => "bullet_eater";
        protected override string Title => "Bullet Eater";
        protected override string Desc => "Blocking eats every enemy bullet around you. Each one is a small snack.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.PoisonGreen;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Heal per bullet eaten", "4%"), Stat(true, "Max heal per block", "20%"), Stat(false, "Cooldown", "3s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("bullet_eater", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.BulletEaterEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
