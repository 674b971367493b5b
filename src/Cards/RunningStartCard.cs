/*
 * Defines the Running Start card. It changes no stats in SetupCard. OnAddCard plays the card's
 * sound at the player and attaches RunningStartEffect through MayhemEffect.Apply, which is where
 * any speed-based damage would come from.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: bullets you shoot while sprinting hit harder.</summary>
    public sealed class RunningStartCard : MayhemCard
    {
        protected override string Id { get { return "running_start"; } }
        protected override string Title { get { return "Running Start"; } }
        protected override string Desc { get { return "The faster you run, the harder you hit."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DefensiveBasic; } }

        /// <summary>
        /// The "+40%" at full sprint is text only. This class gives the effect neither that number
        /// nor what counts as full sprint.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Damage at full sprint", "+40%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name matches Id.
            Sfx.Cue("running_start", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<RunningStartEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
