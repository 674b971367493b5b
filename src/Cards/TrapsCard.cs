using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The 3s arming time, the limit of five per round and the blast of half the victim's max
    /// health live in TrapsEffect and TrapFx; the stat lines only repeat them. The title holds
    /// the "traps" fragment that Synergy counts for the Explosive theme.
    /// </summary>
    public sealed class TrapsCard : MayhemCard
    {
        protected override string Id => "traps";
        protected override string Title => "Traps";
        protected override string Desc => "Blocking sets a trap at your feet. It arms after 3 seconds and snaps when an enemy comes close: every enemy in the blast loses half of their max health.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Trap damage", "50% max HP"), Stat(true, "Traps per round", "5"), Stat(false, "Arming time", "3s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("traps", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.TrapsEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
