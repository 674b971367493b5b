/*
 * Defines a Wild-tier card with no stat changes. OnAddCard attaches RocketJumpEffect, which on
 * block dashes the player toward their aim and blasts the spot they left.
 */
using MildMayhem.Effects;

namespace MildMayhem.Cards
{
    /// Block to fire yourself toward your aim. Everything at your old position gets blasted away.
    public sealed class RocketJumpCard : MayhemCard
    {
        protected override string Id         => "rocket_jump";
        protected override string Title      => "Rocket Jump";
        protected override string Desc       => "Block to blast yourself toward your aim. Enemies at the launch point get blasted away.";
        protected override Tier Level        => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.DestructiveRed;

        /// <summary>
        /// '7 units', the 16 passed to Tuning.Pct and '5s' repeat the effect's Dash, Damage and
        /// Cooldown constants; this text does not read them, so a change on one side must be copied
        /// to the other.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true,  "Dash", "7 units"),
            Stat(true,  "Blast", Tuning.Pct(16f) + " health at launch"),
            Stat(false, "Cooldown", "5s"),
            Stat(true,  "Synergy", "Explosive + Mobility cards"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
                                       CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block,
                                       CharacterStatModifiers characterStats)
        {
            MayhemEffect.Apply<RocketJumpEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
