/*
 * Defines the wild-tier cards, built the same way as the mild ones. Each returns Tier.Wild from
 * Level and leaves SetupCard empty. In OnAddCard each plays its Id cue at the player's position,
 * then attaches one effect type through MayhemEffect.Apply, so every figure in their stat text has
 * to be matched by that effect.
 */
namespace MildMayhem.Cards
{
    /// <summary>
    /// The bonus applies to one shot in five, so four of every five shots are unchanged; that one
    /// shot is listed with +50% damage and +80% bullet speed.
    /// </summary>
    public sealed class RailgunRoundCard : MayhemCard
    {
        protected override string Id { get { return "railgun_round"; } }
        protected override string Title { get { return "Railgun Round"; } }
        protected override string Desc { get { return "Every 5th shot is a very fast, hard hitting rail shot."; } }
        protected override Tier Level { get { return Tier.Wild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.ColdBlue; } }

        protected override CardInfoStat[] StatList
        {
            // The shot count appears in both stat labels and in Desc, so changing it means editing
            // all three strings as well as MmRailgunEffect.
            get { return new CardInfoStat[] { Stat(true, "Damage every 5th shot", "+50%"), Stat(true, "Bullet speed every 5th shot", "+80%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmRailgunEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The 10-second charge is stated in Desc and in the stat label; the effect attached in
    /// OnAddCard holds the real timing.
    /// </summary>
    public sealed class PowerShotCard : MayhemCard
    {
        protected override string Id { get { return "power_shot"; } }
        protected override string Title { get { return "Power Shot"; } }
        protected override string Desc { get { return "Charge up for 10 seconds, then your next shot is huge."; } }
        protected override Tier Level { get { return Tier.Wild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        protected override CardInfoStat[] StatList
        {
            // +200% on top of normal damage means the charged shot deals three times its usual
            // damage by this text (1 + 2.00 = 3).
            get { return new CardInfoStat[] { Stat(true, "Damage after 10s", "+200%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmPowerShotEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// By the text, every 4th bullet bursts into 5 bolts at 5% each, 25% extra for that bullet, and
    /// the other three bullets in each cycle are unchanged.
    /// </summary>
    public sealed class ClusterShotCard : MayhemCard
    {
        protected override string Id { get { return "cluster_shot"; } }
        protected override string Title { get { return "Cluster Shot"; } }
        /// <summary>
        /// Desc writes the count as the word "five" while the stat line uses the digit "5", so a
        /// change to the bolt count must update both forms.
        /// </summary>
        protected override string Desc { get { return "Every 4th bullet bursts into five bolts where it ends."; } }
        protected override Tier Level { get { return Tier.Wild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Bolts every 4th bullet", "5"), Stat(true, "Damage each", "5%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmClusterShotEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
