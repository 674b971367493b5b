using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The bomb timer lives in TimeBombEffect. The 10s interval, 3s fuse and 26% damage shown are
    /// display text and are not read here.
    /// </summary>
    public sealed class TickingTimeBombCard : MayhemCard
    {
        protected override string Id => "ticking_time_bomb";
        protected override string Title => "Ticking Time Bomb";
        protected override string Desc => "Every 10 seconds a bomb sticks to your nearest enemy. Three seconds later it blows up.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Explosion damage every 10s", "26%"), Stat(false, "Fuse", "3s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("ticking_time_bomb", player.transform.position);
            // Apply is called once per pick, and copies are not limited.
            Effects.MayhemEffect.Apply<Effects.TimeBombEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
