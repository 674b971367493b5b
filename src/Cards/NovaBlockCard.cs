/*
 * Defines six concrete cards on top of MayhemCard. Each card fills in the abstract Id, Title and
 * Desc, and chooses a tier, color theme and display stats. Most cards play a sound keyed by their
 * Id in OnAddCard and then attach a behavior component through MayhemEffect.Apply<T>, which
 * carries the card's real gameplay. TakeEverythingCard is the exception: it hands the player to
 * CardRerolls.QueueTakeAll and attaches no effect. OnlyClaudeKnowsCard is the only card that
 * changes base stats in SetupCard.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnboundLib.Cards;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The Wild tier makes the inherited OddsMultiplier return Tuning.OddsWild and makes GetRarity
    /// look up the "Wild" rarity.
    /// </summary>
    public sealed class NovaBlockCard : MayhemCard
    {
        protected override string Id => "nova_block";
        protected override string Title => "Nova Block";
        protected override string Desc => "Blocking sends out a shockwave that hurts and pushes everyone around you away.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        /// <summary>
        /// These entries are display text only, built by Stat; changing "8%" or "5s" here does not
        /// change the shockwave, which NovaBlockEffect controls.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Shockwave damage", "8%"),
            Stat(false, "Cooldown", "5s")
        };

        /// <summary>
        /// Left empty on purpose, so picking this card leaves the gun, block and character stats
        /// unchanged.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The first argument equals the card's Id, so a renamed Id must also be renamed here.
            MildMayhem.Visuals.Sfx.Cue("nova_block", player.transform.position, 0.5f, 1f, 0f);
            // Attaches the per-player behavior; the gun, ammo, data and block references passed
            // here are what the effect works with.
            MayhemEffect.Apply<NovaBlockEffect>(player, gun, gunAmmo, data, block);
        }
    }

    public sealed class MrMeeseeksCard : MayhemCard
    {
        protected override string Id => "mr_meeseeks";
        protected override string Title => "Mr. Meeseeks";
        protected override string Desc => "Summons a Mr. Meeseeks every fight. He shoots for you, gets more desperate every second and pops after 25 seconds.";
        /// <summary>
        /// The Mayhem tier selects Tuning.OddsMayhem and the "Mayhem" rarity through the base
        /// class's chained conditionals.
        /// </summary>
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage per shot", "16%"),
            Stat(true, "Lifetime", "25s")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MildMayhem.Visuals.Sfx.Cue("mr_meeseeks", player.transform.position, 0.5f, 1f, 0f);
            // The 25-second lifetime in the description and stats is enforced by MeeseeksEffect,
            // not by this card.
            MayhemEffect.Apply<MeeseeksEffect>(player, gun, gunAmmo, data, block);
        }
    }

    public sealed class SingularityCard : MayhemCard
    {
        protected override string Id => "singularity";
        protected override string Title => "Singularity";
        protected override string Desc => "Every 5th shot fires a black hole that eats enemy bullets, chews on anyone nearby and collapses in an explosion.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Shots per black hole", "5"),
            Stat(true, "Damage per tick", "5%")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MildMayhem.Visuals.Sfx.Cue("singularity", player.transform.position, 0.5f, 1f, 0f);
            // Black-hole timing ("every 5th shot") lives in SingularityEffect; StatList only
            // mirrors it for display.
            MayhemEffect.Apply<SingularityEffect>(player, gun, gunAmmo, data, block);
        }
    }

    public sealed class TickingTimeBombCard : MayhemCard
    {
        protected override string Id => "ticking_time_bomb";
        protected override string Title => "Ticking Time Bomb";
        protected override string Desc => "Every 10 seconds a bomb sticks to your nearest enemy. Three seconds later it blows up.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.FirepowerYellow;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Explosion damage every 10s", "26%"),
            Stat(false, "Fuse", "3s")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MildMayhem.Visuals.Sfx.Cue("ticking_time_bomb", player.transform.position, 0.5f, 1f, 0f);
            // TimeBombEffect drives the 10-second interval and the 3-second fuse shown in
            // StatList.
            MayhemEffect.Apply<TimeBombEffect>(player, gun, gunAmmo, data, block);
        }
    }

    public sealed class TakeEverythingCard : MayhemCard
    {
        /// <summary>
        /// Public, so code outside this class can match the card by its title; Title returns this
        /// same constant.
        /// </summary>
        public const string CardTitle = "Just take everything";

        protected override string Id => "take_everything";
        protected override string Title => CardTitle;

        protected override string Desc =>
            "You get every card that is offered in this pick. All of them.";

        protected override Tier Level => Tier.Mayhem;
        /// <summary>
        /// Overrides the tier-based choice, so Level still sets rarity but no longer sets odds for
        /// this card.
        /// </summary>
        public override float OddsMultiplier => Tuning.OddsTakeAll;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Cards taken", "All offered")
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            // Keeps the card to a single copy per player.
            cardInfo.allowMultiple = false;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MildMayhem.Visuals.Sfx.Cue("take_everything", player.transform.position, 0.5f, 1f, 0f);
            // Only queues the take-all request for this player, and the extra cards are granted
            // later by CardRerolls.
            CardRerolls.QueueTakeAll(player);
        }
    }

    public sealed class OnlyClaudeKnowsCard : MayhemCard
    {
        protected override string Id => "only_claude_knows";
        protected override string Title => "Only Claude knows what's happening";
        protected override string Desc => "Nobody knows what this does. Possibly everything. Several things per second.";
        protected override Tier Level => Tier.Mayhem;
        /// <summary>
        /// As with TakeEverythingCard, the tier sets only rarity, while Tuning.OddsJoke sets the
        /// odds.
        /// </summary>
        public override float OddsMultiplier => Tuning.OddsJoke;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        /// <summary>
        /// The percentages follow from the SetupCard values: damage 4 gives +300%, health 5 gives
        /// +400%, reload 0.25 gives -75%, and move speed 2.2 gives +120%.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage", "+300%"),
            Stat(true, "Health", "+400%"),
            Stat(true, "Fire rate", "+230%"),
            Stat(true, "Reload time", "-75%"),
            Stat(true, "Bullets", "+4"),
            Stat(true, "Bounces", "+5"),
            Stat(true, "Extra jumps", "+3"),
            Stat(true, "Life steal", "+60%"),
            Stat(true, "Extra lives", "+2"),
            Stat(true, "Move speed", "+120%"),
            Stat(true, "Block cooldown", "-75%")
        };

        /// <summary>
        /// These values are written onto the card's template objects, which the game applies when
        /// the card is picked; multiplier fields use 1 as "no change".
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = false;
            gun.damage = 4f;
            // Works as a delay multiplier: 1 / 0.3 ≈ 3.33 times the shots, which is shown as
            // "+230%".
            gun.attackSpeed = 0.3f;
            gun.reloadTime = 0.25f;
            gun.projectileSpeed = 1.8f;
            gun.knockback = 2f;
            // Additive counts: 4 extra projectiles and 5 extra bounces, matching "+4" and "+5".
            gun.numberOfProjectiles = 4;
            gun.reflects = 5;
            gun.ammo = 10;

            statModifiers.health = 5f;
            statModifiers.movementSpeed = 2.2f;
            statModifiers.jump = 1.6f;
            // An additive extra-jump count, matching "+3"; jump at 1.6 is a multiplier on jump
            // strength.
            statModifiers.numberOfJumps = 3;
            statModifiers.lifeSteal = 0.6f;
            statModifiers.respawns = 2;

            // A multiplier of 0.25 cuts block cooldown to a quarter, which is the "-75%" shown.
            block.cdMultiplier = 0.25f;
            block.additionalBlocks = 4;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MildMayhem.Visuals.Sfx.Cue("only_claude_knows", player.transform.position, 0.5f, 1f, 0f);
            // ChaosEffect adds ongoing behavior on top of the stat changes SetupCard already
            // applied.
            MayhemEffect.Apply<ChaosEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
