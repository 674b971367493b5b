/*
 * Defines the Chain Zap card. Its SetupCard changes no stats, so all of its behaviour comes from
 * ChainZapEffect. OnAddCard attaches that effect through MayhemEffect.Apply after playing the
 * card's sound at the player.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: every 4th shot, chain lightning that jumps between enemies.</summary>
    public sealed class ChainZapCard : MayhemCard
    {
        protected override string Id { get { return "chain_zap"; } }
        protected override string Title { get { return "Chain Zap"; } }
        protected override string Desc { get { return "Every 4th shot an arc of electricity jumps to the nearest enemy and on to the next."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.ColdBlue; } }

        /// <summary>
        /// The shot count, zap damage and second-target share here are only text. Nothing in this
        /// class passes these numbers on to ChainZapEffect.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Shots per zap", "4"),
            Stat(true, "Zap damage", "7%"),
            Stat(true, "Damage on 2nd target", "70%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name matches Id. The sound plays at the position the player has when the
            // card is added.
            Sfx.Cue("chain_zap", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<ChainZapEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
