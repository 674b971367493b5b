/*
 * Defines the Last Stand card. SetupCard leaves every stat alone. OnAddCard plays the card's sound
 * at the player, then attaches LastStandEffect through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: damage bonus while below 35% health.</summary>
    public sealed class LastStandCard : MayhemCard
    {
        protected override string Id { get { return "last_stand"; } }
        protected override string Title { get { return "Last Stand"; } }
        protected override string Desc { get { return "Back against the wall? Below 35% health every shot hits much harder."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DefensiveBasic; } }

        /// <summary>
        /// Only one display line. The 35% threshold and the 60% bonus appear in text here and in
        /// Desc; no value in this class carries them.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Damage below 35% HP", "+60%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue string is identical to Id.
            Sfx.Cue("last_stand", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<LastStandEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
