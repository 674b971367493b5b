/*
 * Defines the Leech Fang card. SetupCard trades a lifesteal value for a lower gun damage value.
 * OnAddCard cues the card's sound at the player and attaches MmLeechFangEffect through
 * MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: tiny lifesteal for slightly less damage.</summary>
    public sealed class LeechFangCard : MayhemCard
    {
        protected override string Id { get { return "leech_fang"; } }
        protected override string Title { get { return "Leech Fang"; } }
        protected override string Desc { get { return "Every hit heals you a little. Bites are not very deep though."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.EvilPurple; } }

        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Life steal", "+20%"),
            Stat(false, "Damage", "-10%")
        }; } }

        /// <summary>
        /// lifeSteal 0.2 pairs with the "+20%" line, and damage 0.9 pairs with "-10%". Keep both in
        /// step with StatList when tuning.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.lifeSteal = 0.2f;
            gun.damage = 0.9f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name repeats Id.
            Sfx.Cue("leech_fang", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<MmLeechFangEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
