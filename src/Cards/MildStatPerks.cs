namespace MildMayhem.Cards
{
    /// <summary>
    /// Stat-only card, the lighter cousin of Cannonball Potato. The three stat lines are
    /// hand-written text for the factors set in SetupCard.
    /// </summary>
    public sealed class HeavyMetalCard : MayhemCard
    {
        protected override string Id { get { return "heavy_metal"; } }
        protected override string Title { get { return "Heavy Metal"; } }
        protected override string Desc { get { return "Solid lead slugs. They hit hard and take their time getting there."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Damage", "+40%"), Stat(false, "Bullet speed", "-20%"), Stat(false, "Fire rate", "-10%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.4 is the +40% damage line and 0.8 the -20% bullet speed. As with Marksman,
            // attackSpeed 1.11 means slower shooting: 1 / 1.11 ≈ 0.9, the -10% fire rate line.
            gun.damage = 1.4f;
            gun.projectileSpeed = 0.8f;
            gun.attackSpeed = 1.11f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmHeavyMetalEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Trade-off card: faster reloads and shots for slightly softer hits. reloadTime is a factor
    /// on the reload duration, so a value below 1 reloads faster.
    /// </summary>
    public sealed class QuickFingersCard : MayhemCard
    {
        protected override string Id { get { return "quick_fingers"; } }
        protected override string Title { get { return "Quick Fingers"; } }
        protected override string Desc { get { return "Reload before anyone notices you ran dry."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Reload time", "-30%"), Stat(true, "Fire rate", "+11%"), Stat(false, "Damage", "-7%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 0.7 is the -30% reload time line. attackSpeed 0.9 gives 1 / 0.9 ≈ 1.11 times the
            // shots, the +11% fire rate line, and 0.93 keeps 93% of damage (-7%).
            gun.reloadTime = 0.7f;
            gun.attackSpeed = 0.9f;
            gun.damage = 0.93f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmQuickFingersEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Stat-only card. Its title holds the "marathon runner" fragment that Synergy counts for
    /// the Mobility theme.
    /// </summary>
    public sealed class MarathonRunnerCard : MayhemCard
    {
        protected override string Id { get { return "marathon_runner"; } }
        protected override string Title { get { return "Marathon Runner"; } }
        protected override string Desc { get { return "Long legs and the lungs to match."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Move speed", "+30%"), Stat(true, "Health", "+10%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.3 is the +30% move speed line and 1.1 the +10% health line.
            statModifiers.movementSpeed = 1.3f;
            statModifiers.health = 1.1f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmMarathonRunnerEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The opposite of Featherweight: heavier and sturdier. Its title holds the "anchor" fragment
    /// that Synergy counts for the Guard theme.
    /// </summary>
    public sealed class AnchorCard : MayhemCard
    {
        protected override string Id { get { return "anchor"; } }
        protected override string Title { get { return "Anchor"; } }
        protected override string Desc { get { return "Heavy, steady and hard to put down."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DefensiveBlue; } }

        protected override CardInfoStat[] StatList
        {
            // Gravity +40% is flagged false: falling faster is the price of the weight.
            get { return new CardInfoStat[] { Stat(true, "Health", "+50%"), Stat(false, "Gravity", "+40%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.5 is the +50% health line and 1.4 the +40% gravity line.
            statModifiers.health = 1.5f;
            statModifiers.gravity = 1.4f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmAnchorEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This card mixes a count with an added time: ammo is a plain number of rounds and
    /// reloadTimeAdd is seconds added to each reload, as on Cannonball Potato.
    /// </summary>
    public sealed class OverstuffedMagazineCard : MayhemCard
    {
        protected override string Id { get { return "overstuffed_magazine"; } }
        protected override string Title { get { return "Overstuffed Magazine"; } }
        protected override string Desc { get { return "More rounds than the magazine was built for. Getting them in takes a while."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Ammo", "+4"), Stat(false, "Reload time", "+0.25s") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 4 extra rounds, the +4 ammo line, and 0.25 seconds more per reload.
            gun.ammo = 4;
            gun.reloadTimeAdd = 0.25f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmOverstuffedMagazineEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
