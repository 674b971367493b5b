/*
 * Defines the mild-tier cards. Each one is a sealed MayhemCard that gives its identity, theme and
 * display stats through overridden properties, then splits its behaviour between two hooks.
 * SetupCard writes fixed stat factors onto the gun or the character modifiers for the cards with
 * plain stat changes. It stays empty for the cards whose behaviour depends on what happens in a
 * fight. OnAddCard runs when a player takes the card: it plays the cue keyed by the card's Id at
 * the player's position, then attaches the card's own effect type through MayhemEffect.Apply.
 * StatList is display text only, so its figures must be kept in step by hand with the numbers in
 * SetupCard or in the effect.
 */
namespace MildMayhem.Cards
{
    /// <summary>
    /// A pure stat card whose SetupCard factors match its two stat lines: 1.78 is shown as +78%
    /// bullet speed and 1.13 as +13% damage.
    /// </summary>
    public sealed class LongBarrelCard : MayhemCard
    {
        /// <summary>
        /// Id is also the first argument to Sfx.Cue in OnAddCard, so editing this string changes
        /// the key the cue receives; every card in this file follows that pattern.
        /// </summary>
        protected override string Id { get { return "long_barrel"; } }
        protected override string Title { get { return "Long Barrel"; } }
        protected override string Desc { get { return "Bullets leave the gun in a hurry."; } }
        /// <summary>
        /// Every card in this file returns Tier.Mild here; the wild-tier cards differ from these in
        /// structure only by returning Tier.Wild.
        /// </summary>
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.ColdBlue; } }

        /// <summary>
        /// The getter builds a new array on every read, so no caller shares or can alter a cached
        /// list. The first argument of Stat is true for lines shown as gains and false for
        /// drawbacks, as with the damage loss on Thick Skin.
        /// </summary>
        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Bullet speed", "+78%"), Stat(true, "Damage", "+13%") }; }
        }

        /// <summary>
        /// Values are written as factors where 1 would read as no change, which is how 1.78 lines
        /// up with the "+78%" text; setting either field to 1 would leave the stat text claiming a
        /// bonus that SetupCard no longer gives.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            gun.projectileSpeed = 1.78f;
            gun.damage = 1.13f;
        }

        /// <summary>
        /// The cue is played before the effect is attached. The position comes from
        /// player.transform, so a null player would throw here before Apply is ever reached.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            // The type argument is the only thing that differs between cards in this call; the
            // same five objects are passed in every card in this file.
            Effects.MayhemEffect.Apply<Effects.MmLongBarrelEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Changes both jump height and jump count, yet only the height appears in StatList; the extra
    /// jump is described in Desc alone.
    /// </summary>
    public sealed class BunnyHopCard : MayhemCard
    {
        protected override string Id { get { return "bunny_hop"; } }
        protected override string Title { get { return "Bunny Hop"; } }
        protected override string Desc { get { return "Jump higher, and once more in the air."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.NatureBrown; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Jump height", "+46%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.455 is the exact factor behind the "+46%" line in StatList.
            statModifiers.jump = 1.455f;
            // Unlike the float factors elsewhere, this is a whole-number jump count, which Desc
            // presents as one more jump in the air.
            statModifiers.numberOfJumps = 1;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmBunnyHopEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// A trade-off card: the health factor 1.65 is the "+65%" line and the damage factor 0.93 is
    /// the "-7%" line, the only entry in its list flagged false.
    /// </summary>
    public sealed class ThickSkinCard : MayhemCard
    {
        protected override string Id { get { return "thick_skin"; } }
        protected override string Title { get { return "Thick Skin"; } }
        protected override string Desc { get { return "Takes a lot to hurt you, and you hit softer for it."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.NatureBrown; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Health", "+65%"), Stat(false, "Damage", "-7%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = 1.65f;
            // 0.93 lowers damage, the opposite direction from the 1.13 on Long Barrel, so taking
            // both cards pulls the same field in opposite directions.
            gun.damage = 0.93f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmThickSkinEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The only mild card that changes three gun fields at once, pairing two gains with one
    /// fire-rate drawback.
    /// </summary>
    public sealed class MarksmanCard : MayhemCard
    {
        protected override string Id { get { return "marksman"; } }
        protected override string Title { get { return "Marksman"; } }
        protected override string Desc { get { return "Slow, careful, precise."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.TechWhite; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Damage", "+32%"), Stat(true, "Bullet speed", "+39%"), Stat(false, "Fire rate", "-10%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 1.325 sits behind the "+32%" damage line and 1.39 behind "+39%" bullet speed.
            gun.damage = 1.325f;
            gun.projectileSpeed = 1.39f;
            // StatList shows this value as the "-10%" fire rate drawback, so a value above 1 on
            // this field counts against the player here. Read as a delay factor, 1/1.105 is about
            // 0.905, a drop of about 9.5% that the text shows as 10%.
            gun.attackSpeed = 1.105f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmMarksmanEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Changes three character fields at once; its one drawback is lower health.
    /// </summary>
    public sealed class FeatherweightCard : MayhemCard
    {
        protected override string Id { get { return "featherweight"; } }
        protected override string Title { get { return "Featherweight"; } }
        protected override string Desc { get { return "Floaty, fast and fragile."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.MagicPink; } }

        protected override CardInfoStat[] StatList
        {
            // Gravity "-52%" is flagged true because lower gravity is shown as a benefit, while
            // "-14%" health is flagged false; the flag marks benefit, not the sign of the number.
            get { return new CardInfoStat[] { Stat(true, "Gravity", "-52%"), Stat(true, "Move speed", "+13%"), Stat(false, "Health", "-14%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // 0.48 keeps 48% of the previous gravity, which is the "-52%" line; likewise 1.13
            // gives "+13%" move speed and 0.86 gives "-14%" health.
            statModifiers.gravity = 0.48f;
            statModifiers.movementSpeed = 1.13f;
            statModifiers.health = 0.86f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmFeatherweightEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// From this card to the end of the file SetupCard is empty, so taking the card changes no stat
    /// directly and every figure in StatList has to come from the effect attached in OnAddCard.
    /// </summary>
    public sealed class SecondWindCard : MayhemCard
    {
        protected override string Id { get { return "second_wind"; } }
        protected override string Title { get { return "Second Wind"; } }
        protected override string Desc { get { return "Below half health you catch your breath and heal."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }

        protected override CardInfoStat[] StatList
        {
            // The 50% threshold, 30% heal and 8s cooldown exist here only as text. This class
            // enforces none of them, so a change to MmSecondWindEffect also needs these strings
            // changed by hand.
            get { return new CardInfoStat[] { Stat(true, "Heal below 50% HP", "30%"), Stat(false, "Cooldown", "8s") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmSecondWindEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Reacts to taking damage rather than to a stat; the card itself only plays the cue and
    /// attaches MmAdrenalineEffect.
    /// </summary>
    public sealed class AdrenalineCard : MayhemCard
    {
        protected override string Id { get { return "adrenaline"; } }
        protected override string Title { get { return "Adrenaline"; } }
        protected override string Desc { get { return "Getting hurt makes you run."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList
        {
            // Both the +70% and the 4s duration sit in one label/value pair, so the duration is
            // part of the label string, not a separate entry.
            get { return new CardInfoStat[] { Stat(true, "Speed for 4s when hurt", "+70%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmAdrenalineEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The heal is tied to the start of each fight, not to the moment the card is taken, so
    /// OnAddCard itself heals nothing.
    /// </summary>
    public sealed class PackedLunchCard : MayhemCard
    {
        protected override string Id { get { return "packed_lunch"; } }
        protected override string Title { get { return "Packed Lunch"; } }
        protected override string Desc { get { return "Every fight starts with a snack."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Heal at fight start", "35%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmPackedLunchEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The 8-second window is written twice, in Desc and in the stat label, and both must change
    /// together with the effect's timing.
    /// </summary>
    public sealed class OpeningRushCard : MayhemCard
    {
        protected override string Id { get { return "opening_rush"; } }
        protected override string Title { get { return "Opening Rush"; } }
        protected override string Desc { get { return "The first 8 seconds of a fight belong to you."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Damage for 8s", "+80%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmOpeningRushEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The text gives +4% per second up to +80%, so the cap is reached after 20 seconds of
    /// fighting; anything beyond that adds nothing by these figures.
    /// </summary>
    public sealed class RageMeterCard : MayhemCard
    {
        protected override string Id { get { return "rage_meter"; } }
        protected override string Title { get { return "Rage Meter"; } }
        protected override string Desc { get { return "The longer the fight, the angrier you get."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Damage per second", "+4%"), Stat(true, "Max damage", "+80%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmRageMeterEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// At +16% per card behind, five cards behind reach the +80% cap (5 × 16 = 80), so a gap of six
    /// or more shows no further gain in this text.
    /// </summary>
    public sealed class UnderdogCard : MayhemCard
    {
        protected override string Id { get { return "underdog"; } }
        protected override string Title { get { return "Underdog"; } }
        protected override string Desc { get { return "The more cards your enemy has over you, the harder you hit."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DefensiveBlue; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Damage per card behind", "+16%"), Stat(true, "Max damage", "+80%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmUnderdogEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// At +4% per card owned, the +60% cap is reached at 15 cards (15 × 4 = 60); whether this card
    /// counts itself depends on MmCollectorEffect.
    /// </summary>
    public sealed class CollectorCard : MayhemCard
    {
        protected override string Id { get { return "collector"; } }
        protected override string Title { get { return "Collector"; } }
        protected override string Desc { get { return "Every card you own makes your shots a little stronger."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.TechWhite; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Damage per card owned", "+4%"), Stat(true, "Max damage", "+60%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmCollectorEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The cap is given as a stack count, not a percent: 8 stacks at +7% each come to at most +56%.
    /// </summary>
    public sealed class GrudgeCard : MayhemCard
    {
        protected override string Id { get { return "grudge"; } }
        protected override string Title { get { return "Grudge"; } }
        protected override string Desc { get { return "Every time you get hurt your next shots hit harder."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.EvilPurple; } }

        protected override CardInfoStat[] StatList
        {
            // "8" is a plain count with no unit, unlike the percent and second values on the other
            // cards.
            get { return new CardInfoStat[] { Stat(true, "Damage per time hurt", "+7%"), Stat(true, "Max stacks", "8") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmGrudgeEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The cooldown line is flagged false like the other cooldowns in this file, even though it
    /// limits how often the zap can fire.
    /// </summary>
    public sealed class CounterSparkCard : MayhemCard
    {
        protected override string Id { get { return "counter_spark"; } }
        protected override string Title { get { return "Counter Spark"; } }
        protected override string Desc { get { return "Getting hurt zaps the nearest enemy."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.ColdBlue; } }

        protected override CardInfoStat[] StatList
        {
            // 9% is the zap's damage as shown; the text does not say what it is 9% of, so
            // MmCounterSparkEffect decides that.
            get { return new CardInfoStat[] { Stat(true, "Zap damage when hurt", "9%"), Stat(false, "Cooldown", "1s") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmCounterSparkEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// By the text, every third shot adds two bolts at 8% each, 16% in total for that shot, and the
    /// other two shots in each cycle are unchanged.
    /// </summary>
    public sealed class TripleTapCard : MayhemCard
    {
        protected override string Id { get { return "triple_tap"; } }
        protected override string Title { get { return "Triple Tap"; } }
        protected override string Desc { get { return "Every 3rd shot comes with two extra bolts."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Extra bolts every 3rd shot", "+2"), Stat(true, "Damage per bolt", "8%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmTripleTapEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// By the text, each bullet ends in 4 splinters at 4% each, up to 16% extra per bullet if every
    /// splinter hits.
    /// </summary>
    public sealed class ShrapnelCard : MayhemCard
    {
        protected override string Id { get { return "shrapnel"; } }
        protected override string Title { get { return "Shrapnel"; } }
        protected override string Desc { get { return "Every bullet bursts into splinters where it ends."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Splinters per bullet", "4"), Stat(true, "Damage each", "4%") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmShrapnelEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Turns a block into a full reload, limited by a cooldown shown as a drawback.
    /// </summary>
    public sealed class QuickDrawCard : MayhemCard
    {
        protected override string Id { get { return "quick_draw"; } }
        protected override string Title { get { return "Quick Draw"; } }
        protected override string Desc { get { return "Block to reload at once."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.TechWhite; } }

        protected override CardInfoStat[] StatList
        {
            // "Full" shows that Stat takes any string as its value, not only a number or percent.
            get { return new CardInfoStat[] { Stat(true, "Ammo on block", "Full"), Stat(false, "Cooldown", "4s") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmQuickDrawEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Its single stat line gives a period rather than a gain, and it is still flagged true as a
    /// benefit.
    /// </summary>
    public sealed class PocketWatchCard : MayhemCard
    {
        protected override string Id { get { return "pocket_watch"; } }
        protected override string Title { get { return "Pocket Watch"; } }
        protected override string Desc { get { return "Your block is ready again every 6 seconds."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DefensiveBlue; } }

        protected override CardInfoStat[] StatList
        {
            get { return new CardInfoStat[] { Stat(true, "Block ready every", "6s") }; }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue(Id, player.transform.position);
            Effects.MayhemEffect.Apply<Effects.MmPocketWatchEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
