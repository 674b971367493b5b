/*
 * Defines the medic drop card's text, green theme, Wild tier and one healing stat. On pickup it
 * plays the "medic_drop" cue at the player and then calls MayhemEffect.Apply for
 * MmMedicDropEffect, passing the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every 12 seconds a medic crate falls; grabbing it heals you.
    /// </summary>
    public sealed class MedicDropCard : MayhemCard
    {
        protected override string Id => "medic_drop";
        protected override string Title => "Medic Drop";
        protected override string Desc => "Every 12 seconds a medic crate falls from the sky. Grab it.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.PoisonGreen;
        /// <summary>
        /// The single healing line, "25%" every 12 s, is the card's only positive stat. No line is
        /// flagged negative, so the card shows no drawback.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "25%", effect: "Heal per crate every 12s"),
        };

        /// <summary>
        /// Empty, so health, gun and block values are left exactly as they were before the card.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("medic_drop", player.transform.position);
            MayhemEffect.Apply<MmMedicDropEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
