/*
 * Defines the Panic Button card. SetupCard sets only a health value. OnAddCard cues the card's
 * sound at the player, then attaches PanicButtonEffect through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: a low-HP escape bundle.</summary>
    public sealed class PanicButtonCard : MayhemCard
    {
        protected override string Id { get { return "panic_button"; } }
        protected override string Title { get { return "Panic Button"; } }
        protected override string Desc { get { return "Below 30% health, once per round: block refreshed and you run at double speed."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.MagicPink; } }

        /// <summary>
        /// The 2 second window and the 30% threshold are text only; nothing in this class passes
        /// them to the effect.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Speed for 2s below 30% HP", "+100%")
        }; } }

        /// <summary>
        /// The 0.9 health value is the only stat this card writes here. The block refresh and speed
        /// burst from Desc are not set in this class.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = 0.9f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name is the same string as Id.
            Sfx.Cue("panic_button", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<PanicButtonEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
