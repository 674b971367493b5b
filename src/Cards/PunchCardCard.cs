/*
 * Defines the Punch Card card. SetupCard is empty. OnAddCard cues the card's sound and attaches
 * PunchCardEffect through MayhemEffect.Apply, so the free-shot rule rests entirely on that effect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: every 5th shot is free.</summary>
    public sealed class PunchCardCard : MayhemCard
    {
        protected override string Id { get { return "punch_card"; } }
        protected override string Title { get { return "Punch Card"; } }
        protected override string Desc { get { return "Every 5th shot is on the house."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        /// <summary>
        /// A single bonus line. The "every 5 shots" count lives only in this text and in Desc.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Free shot every 5 shots", "+1")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name is the card's Id.
            Sfx.Cue("punch_card", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<PunchCardEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
