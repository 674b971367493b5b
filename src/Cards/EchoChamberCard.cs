/*
 * Defines the Echo Chamber card. There are no stat changes in SetupCard, so the repeated shots
 * described in Desc depend on EchoEffect. OnAddCard plays the card's sound, then attaches that
 * effect with MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: a weaker copy of every shot repeats shortly after.</summary>
    public sealed class EchoChamberCard : MayhemCard
    {
        protected override string Id { get { return "echo_chamber"; } }
        protected override string Title { get { return "Echo Chamber"; } }
        protected override string Desc { get { return "Every shot comes back a moment later as an echo that flies the exact same path."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.ColdBlue; } }

        /// <summary>
        /// The 60% echo damage and the one extra echo are shown on the card only. This class hands
        /// neither number to EchoEffect.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Echo damage", "60%"),
            Stat(true, "Echoes per shot", "+1")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name is the card's Id.
            Sfx.Cue("echo_chamber", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<EchoEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
