/*
 * Defines a Wild-tier card whose gameplay work happens only when it is added to a player: it cues
 * a sound at the player's position and attaches BasementEffect, which owns the fly swarm from then
 * on. SetupCard leaves the gun, block and stat modifiers untouched, so the StatList entries are
 * text built here rather than values this card applies.
 */
using UnityEngine;
using MildMayhem.Effects;
using MildMayhem.Visuals;

namespace MildMayhem.Cards
{
    /// <summary>The Basement. A swarm of attack-flies that eat bullets and bite.</summary>
    public sealed class TheBasementCard : MayhemCard
    {
        protected override string Id
        {
            get { return "the_basement"; }
        }

        protected override string Title
        {
            get { return "The Basement"; }
        }

        protected override string Desc
        {
            get
            {
                return "A trapdoor opens and a swarm of attack flies crawls out. They guard you, eat bullets and bite anyone who gets close.";
            }
        }

        protected override Tier Level
        {
            get { return Tier.Wild; }
        }

        protected override CardThemeColor.CardThemeColorType Theme
        {
            get { return CardThemeColor.CardThemeColorType.NatureBrown; }
        }

        protected override CardInfoStat[] StatList
        {
            get
            {
                return new[]
                {
                    Stat(true, "Attack flies", "4 per fight"),
                    Stat(true, "Bite", Tuning.Pct(5f) + " health"),
                    Stat(true, "Guard", "Eat enemy bullets"),
                    Stat(false, "Each fly", "Dies after 3 hits"),
                    Stat(true, "Synergy", "Swarm cards: more flies"),
                };
            }
        }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("the_basement", player.transform.position, 0.5f, 1f);
            // The sound is cued before the effect is applied; spawning, respawning and removing
            // flies all happen inside BasementEffect.
            MayhemEffect.Apply<BasementEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
