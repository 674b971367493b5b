using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// FireworkLauncherEffect fires 2 + stacks shots (3 for one copy, at most 5) of 9% each every
    /// 6 seconds at most; the stat lines repeat the one-copy figures by hand. The title holds the
    /// "firework" fragment (Explosive) and, inside it, "fire" (Fire).
    /// </summary>
    public sealed class FireworkLauncherCard : MayhemCard
    {
        protected override string Id => "firework_launcher";
        protected override string Title => "Firework Launcher";
        protected override string Desc => "Blocking sends a fan of fireworks into the air. They curve toward enemies and burst where they land.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Fireworks per block", "3"), Stat(true, "Damage each", "9%"), Stat(false, "Cooldown", "6s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("firework_launcher", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.FireworkLauncherEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
