/*
 * Defines the Sneezing Fit card. SetupCard is empty. OnAddCard plays the card's sound at the
 * player, then attaches SneezeEffect through MayhemEffect.Apply, which is left to handle the timed
 * spray.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: every 7 seconds the next shot turns into a shotgun spray.</summary>
    public sealed class SneezingFitCard : MayhemCard
    {
        protected override string Id { get { return "sneezing_fit"; } }
        protected override string Title { get { return "Sneezing Fit"; } }
        protected override string Desc { get { return "Every 7 seconds your next shot is an unplanned shotgun."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.PoisonGreen; } }

        /// <summary>
        /// Both lines sit on one source line. The 7 second period, 4 extra bullets and 15% spread
        /// are text only here.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Bullets every 7s", "+4"), Stat(false, "Spread", "+15%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name matches Id.
            Sfx.Cue("sneezing_fit", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<SneezeEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
