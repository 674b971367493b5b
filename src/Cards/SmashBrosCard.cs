/*
 * Declares seventeen sealed card types on the MayhemCard base. Each one is a set of read-only
 * properties that give its key, title, description, tier, theme colour and the stat lines drawn on
 * the card, plus two hooks. SetupCard writes fixed stat changes onto the template gun, character
 * stats and block, and only SmashBrosCard and AllStatsUpCard write anything there. OnAddCard plays
 * a sound cue keyed by the same string as Id at the player's position, then passes the player's
 * gun, ammo, data and block to MayhemEffect.Apply with the card's effect type. Three cards use
 * Tier.Mayhem and fourteen use Tier.Wild.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnboundLib;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// One of two cards in this file with a non-empty SetupCard, and it sets only knockback.
    /// Nothing in this class tracks a damage percent, so the growing percent that Desc describes is
    /// not set up here.
    /// </summary>
    public sealed class SmashBrosCard : MayhemCard
    {
        /// <summary>
        /// Key string for the card. OnAddCard passes this same literal to Sfx.Cue, so renaming one
        /// without the other would make them disagree.
        /// </summary>
        protected override string Id => "smash_bros";
        protected override string Title => "Smash Bros";
        protected override string Desc => "Every hit adds damage percent to your enemy. The higher it is, the farther they fly.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// This property is expression-bodied, so every read builds a new array. The strings are
        /// display text only and are not read by SetupCard, so any change to a number here must be
        /// matched by hand in the assignments below.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Percent per hit", "+9%"),
            Stat(true, "Knockback", "+30%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // The value is read as a multiplier, which is why 1.30 is shown as +30% (1.30 - 1 =
            // 0.30).
            gun.knockback = 1.30f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue is played before the effect is applied, at the player's position at the
            // moment the card is added.
            Sfx.Cue("smash_bros", player.transform.position);
            // The effect is chosen by the type argument. Only player, gun, gunAmmo, data and block
            // are forwarded, while health, gravity and characterStats go unused by this card.
            MayhemEffect.Apply<MmSmashBrosEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This is the only card in this file that overrides ArtName. The others keep whatever the base
    /// class supplies for their art.
    /// </summary>
    public sealed class FreddyCard : MayhemCard
    {
        protected override string Id => "freddy";
        protected override string ArtName => "freddy.png";
        protected override string Title => "Freddy";
        protected override string Desc => "Every 14 seconds a bear creeps up on your enemy. When he gets there, it is not friendly.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        /// <summary>
        /// The 14-second interval appears only in this label and in Desc. No timer value is set
        /// anywhere in this class.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Jumpscare damage every 14s", "30%")
        };

        /// <summary>
        /// This method is left empty, so picking this card changes no template stats. The card's
        /// part ends with the sound cue and the effect call in OnAddCard.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("freddy", player.transform.position);
            MayhemEffect.Apply<MmFreddyEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The eleven stat lines pair one-to-one with the eleven assignments in SetupCard. If you add
    /// or remove a stat, change both places.
    /// </summary>
    public sealed class AllStatsUpCard : MayhemCard
    {
        protected override string Id => "all_stats_up";
        protected override string Title => "All Stats Up";
        protected override string Desc => "A little bit better at everything.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.TechWhite;
        /// <summary>
        /// Each label is the human reading of the matching SetupCard value. For example, Damage
        /// +20% pairs with gun.damage = 1.20f, and Ammo +1 pairs with gun.ammo = 1.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage", "+20%"),
            Stat(true, "Health", "+20%"),
            Stat(true, "Fire rate", "+14%"),
            Stat(true, "Reload time", "-12%"),
            Stat(true, "Bullet speed", "+20%"),
            Stat(true, "Move speed", "+15%"),
            Stat(true, "Jump height", "+15%"),
            Stat(true, "Ammo", "+1"),
            Stat(true, "Life steal", "+5%"),
            Stat(true, "Block cooldown", "-12%"),
            Stat(true, "Knockback", "+20%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // A multiplier above 1 raises the stat. With 1.20, a base damage of 50 becomes 60.
            gun.damage = 1.20f;
            // attackSpeed scales the delay between shots, so a smaller value fires faster. Since 1
            // / 0.88 ≈ 1.136, the line shows "+14%" fire rate rather than 12%.
            gun.attackSpeed = 0.88f;
            // A reload time scaled by 0.88 is 12% shorter, which matches the "-12%" line. For
            // example, a 2 s reload becomes 1.76 s.
            gun.reloadTime = 0.88f;
            gun.projectileSpeed = 1.20f;
            // Knockback is raised by 20% here, which is smaller than the 1.30 used by
            // SmashBrosCard.
            gun.knockback = 1.20f;
            // Unlike the fields around it, ammo is a count and not a multiplier. The value 1
            // stands for one extra round, which is why it is shown as "+1".
            gun.ammo = 1;
            // These are character-side multipliers. Health 1.20, and movementSpeed and jump at
            // 1.15, match the "+20%", "+15%" and "+15%" lines.
            statModifiers.health = 1.20f;
            statModifiers.movementSpeed = 1.15f;
            statModifiers.jump = 1.15f;
            // lifeSteal uses a fraction, not a multiplier around 1. The value 0.05 is displayed as
            // "+5%".
            statModifiers.lifeSteal = 0.05f;
            // Block cooldown is scaled by 0.88 and shown as "-12%". For example, a 4 s cooldown
            // becomes 3.52 s.
            block.cdMultiplier = 0.88f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue key again repeats Id exactly.
            Sfx.Cue("all_stats_up", player.transform.position);
            MayhemEffect.Apply<MmAllStatsUpEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This is the first Tier.Wild card. From here to the end of the file, every SetupCard is empty
    /// and every OnAddCard only cues a sound and applies an effect.
    /// </summary>
    public sealed class RubberDuckRampageCard : MayhemCard
    {
        protected override string Id => "rubber_duck_rampage";
        protected override string Title => "Rubber Duck Rampage";
        protected override string Desc => "Block to throw rubber ducks at your enemy. One bonk throws them across the room, and the wall hurts.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        /// <summary>
        /// The "12-30%" entry is a fixed string. No range is computed or checked in this class.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Ducks per block", "5"),
            Stat(true, "Bonk damage", "8%"),
            Stat(true, "Wall slam damage", "12-30%")
        };

        /// <summary>
        /// Left empty, so no stat on the gun, character or block changes when this card is picked.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("rubber_duck_rampage", player.transform.position);
            MayhemEffect.Apply<DuckRampageEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This card reads a Tuning value for one of its stat lines. CowFromAboveCard is the only other
    /// card that does so.
    /// </summary>
    public sealed class SkyIsFallingCard : MayhemCard
    {
        protected override string Id => "sky_is_falling";
        protected override string Title => "The Sky Is Falling";
        protected override string Desc => "Every 8 seconds it rains aimed meteors on your enemies. Each one explodes.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// The damage line reads Tuning.MeteorPct instead of a literal, so the label follows the
        /// tuning value. ToString("0") drops the decimals, so a value of 35.6 would show as "36%".
        /// Because the property is expression-bodied, the value is read again on every access.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Meteors every 8s", "7"),
            Stat(true, "Explosion damage", Tuning.MeteorPct.ToString("0") + "%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("sky_is_falling", player.transform.position);
            // The effect type name differs from the card name, so search by the type in this call,
            // not by the card title.
            MayhemEffect.Apply<SkyFallingEffect>(player, gun, gunAmmo, data, block);
        }
    }

    public sealed class PinataPanicCard : MayhemCard
    {
        protected override string Id => "pinata_panic";
        protected override string Title => "Pinata Panic";
        protected override string Desc => "Getting hurt turns you into a pinata. You burst into bouncing candy that hurts everyone else.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        /// <summary>
        /// The candy count and damage are display strings only. Neither value is passed to
        /// PinataEffect from here.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Candy when hurt", "14"),
            Stat(true, "Damage per candy", "6%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("pinata_panic", player.transform.position);
            MayhemEffect.Apply<PinataEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// SetupCard leaves the gun untouched. Picking this card changes the gun only through what
    /// BoomerangEffect does once applied.
    /// </summary>
    public sealed class BoomerangBulletsCard : MayhemCard
    {
        protected override string Id => "boomerang_bullets";
        protected override string Title => "Boomerang Bullets";
        protected override string Desc => "Bullets fly out, turn around and come back to you. Catch one to get the ammo back.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage", "+35%"),
            Stat(true, "Ammo per catch", "+1")
        };

        /// <summary>
        /// Left empty, unlike AllStatsUpCard, so no damage multiplier is written to the template
        /// gun for this card.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("boomerang_bullets", player.transform.position);
            MayhemEffect.Apply<BoomerangEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Desc ties the beam to full health and the spin to blocking. This class makes no health or
    /// block check of its own.
    /// </summary>
    public sealed class MasterSwordCard : MayhemCard
    {
        protected override string Id => "master_sword";
        protected override string Title => "Master Sword";
        protected override string Desc => "The blade that seals the darkness. At full health every shot sends out a sword beam, and blocking unleashes a spin attack.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Beam damage at full HP", "12%"),
            Stat(true, "Spin damage on block", "20%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("master_sword", player.transform.position);
            MayhemEffect.Apply<MasterSwordEffect>(player, gun, gunAmmo, data, block);
        }
    }

    public sealed class PokeBallCard : MayhemCard
    {
        protected override string Id => "poke_ball";
        protected override string Title => "Poke Ball";
        protected override string Desc => "Block to throw a Poke Ball at your enemy. Out pops a monster that fights for you for 10 seconds.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// This is one of the few lines passed false as the first argument. The others are Slot
        /// Machine's "Shots per spin" and Time Bubble's "Cooldown"; every other line in the file
        /// passes true.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Monster lifetime", "10s"),
            Stat(false, "Cooldown", "12s")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("poke_ball", player.transform.position);
            MayhemEffect.Apply<PokeBallEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This card lists a knockback change on its face but does not set gun.knockback in SetupCard,
    /// unlike SmashBrosCard and AllStatsUpCard.
    /// </summary>
    public sealed class BrimstoneCard : MayhemCard
    {
        protected override string Id => "brimstone";
        protected override string Title => "Brimstone";
        protected override string Desc => "The laser replaces your bullets. While you keep shooting, it follows your aim and throws enemies away.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// The "+1000%" is display text. A multiplier written the way the other cards write theirs
        /// would be 11.0 (1 + 10.00), but SetupCard writes none here.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Laser damage per second", "25%"),
            Stat(true, "Knockback", "+1000%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("brimstone", player.transform.position);
            MayhemEffect.Apply<BrimstoneEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Desc and the stat lines both mention the seven-shot cycle as text. The class itself counts
    /// no shots.
    /// </summary>
    public sealed class SlotMachineCard : MayhemCard
    {
        protected override string Id => "slot_machine";
        protected override string Title => "Slot Machine";
        protected override string Desc => "Every 7th shot pulls the lever. Jackpot rains coins from the sky, or heal, hot streak, nothing.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        /// <summary>
        /// This card has four stat lines, the most of any card apart from AllStatsUpCard. The last
        /// line is passed false like the other cooldown-style entries.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Jackpot coins", "90"),
            Stat(true, "Cherry heal", "20%"),
            Stat(true, "Hot streak damage", "+60%"),
            Stat(false, "Shots per spin", "7")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("slot_machine", player.transform.position);
            MayhemEffect.Apply<SlotMachineEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This card uses the same pattern as the others: an empty SetupCard, then a cue keyed by Id
    /// and a single effect applied by type.
    /// </summary>
    public sealed class LightningRodCard : MayhemCard
    {
        protected override string Id => "lightning_rod";
        protected override string Title => "Lightning Rod";
        /// <summary>
        /// The interval in Desc matches the stat label only by text.
        /// </summary>
        protected override string Desc => "Every 8 seconds the sky marks your nearest enemy. Move or get zapped.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Lightning damage every 8s", "28%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("lightning_rod", player.transform.position);
            MayhemEffect.Apply<LightningRodEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// Desc describes a blocked swarm turning on its owner, but no block handling is wired up in
    /// this class. The only link is that block is forwarded to the effect.
    /// </summary>
    public sealed class BeeSwarmCard : MayhemCard
    {
        protected override string Id => "bee_swarm";
        protected override string Title => "Bee Swarm";
        protected override string Desc => "Every 4th shot you release a swarm of poisonous bees that hunts your enemy. Block a swarm and it turns on its owner.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.NatureBrown;
        /// <summary>
        /// The three stat lines give the bee count plus two separate damage figures. All three are
        /// fixed strings.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Bees every 4th shot", "6"),
            Stat(true, "Sting damage", "4%"),
            Stat(true, "Poison damage", "6%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("bee_swarm", player.transform.position);
            MayhemEffect.Apply<BeeSwarmEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// The class name ends in "EffectCard", but the effect it applies is SnowballEffect. Keep the
    /// two names distinct when searching.
    /// </summary>
    public sealed class SnowballEffectCard : MayhemCard
    {
        protected override string Id => "snowball_effect";
        protected override string Title => "Snowball Effect";
        protected override string Desc => "Bullets start weak and swell into snowballs the longer they fly. Long shots hit like a truck.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.ColdBlue;
        /// <summary>
        /// The two damage lines describe growth over flight time. No flight-time value is set here.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage at the gun", "+20%"),
            Stat(true, "Damage after 1.2s", "+260%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("snowball_effect", player.transform.position);
            MayhemEffect.Apply<SnowballEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// As in SkyIsFallingCard, the damage label is built from a Tuning value. So Tuning.CowPct
    /// drives what the card shows, rounded to a whole number by ToString("0").
    /// </summary>
    public sealed class CowFromAboveCard : MayhemCard
    {
        protected override string Id => "cow_from_above";
        protected override string Title => "Cow From Above";
        protected override string Desc => "Every 11 seconds a cow falls on your nearest enemy. Nobody knows why.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Cow damage every 11s", Tuning.CowPct.ToString("0") + "%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("cow_from_above", player.transform.position);
            MayhemEffect.Apply<CowEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This card is block-triggered according to Desc, like RubberDuckRampageCard, PokeBallCard and
    /// TimeBubbleCard. In every one of these cards, block reaches the effect only through the Apply
    /// call.
    /// </summary>
    public sealed class LighterCard : MayhemCard
    {
        protected override string Id => "lighter";
        protected override string Title => "Lighter";
        protected override string Desc => "Block to flick your lighter. A jet of flame burns everything in front of you for 1.2 seconds.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// "Damage (max)" and "Flame time" are display strings and are not passed to LighterEffect
        /// from here.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage (max)", "40%"),
            Stat(true, "Flame time", "1.2s")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("lighter", player.transform.position);
            MayhemEffect.Apply<LighterEffect>(player, gun, gunAmmo, data, block);
        }
    }

    /// <summary>
    /// This is the last card in the file. It shows a cooldown stat passed false, and this class
    /// sets no block cooldown value.
    /// </summary>
    public sealed class TimeBubbleCard : MayhemCard
    {
        protected override string Id => "time_bubble";
        protected override string Title => "Time Bubble";
        protected override string Desc => "Block to open a bubble around you. Enemy bullets inside crawl.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        /// <summary>
        /// The "-65%", "3s" and "6s" figures are text only. SetupCard below stays empty, so no
        /// block cdMultiplier is written for this card.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Enemy bullet speed", "-65%"),
            Stat(true, "Bubble time", "3s"),
            Stat(false, "Cooldown", "6s")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("time_bubble", player.transform.position);
            // This follows the same order as every card: the cue first, then the effect applied
            // with the player's gun, ammo, data and block.
            MayhemEffect.Apply<TimeBubbleEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
