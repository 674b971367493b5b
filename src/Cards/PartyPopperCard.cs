/*
 * Defines the Party Popper card. SetupCard makes no stat changes. OnAddCard plays the card's sound
 * at the player and attaches PartyPopperEffect through MayhemEffect.Apply, which leaves the
 * confetti on block to that effect.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: blocking pops confetti in all directions.</summary>
    public sealed class PartyPopperCard : MayhemCard
    {
        protected override string Id { get { return "party_popper"; } }
        protected override string Title { get { return "Party Popper"; } }
        protected override string Desc { get { return "Block to pop a party popper: confetti stars shoot out in a circle and hurt everyone but you."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.MagicPink; } }

        /// <summary>
        /// The star count of 12 and the 12% damage per star are display strings. No value in this
        /// class reaches PartyPopperEffect.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Stars on block", "12"),
            Stat(true, "Damage per star", "12%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name matches Id.
            Sfx.Cue("party_popper", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<PartyPopperEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
