/*
 * Defines the Iron Will card. SetupCard sets a health value and a block cooldown multiplier.
 * OnAddCard then cues the card's sound and attaches MmIronWillEffect through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: more health and a shorter block cooldown.</summary>
    public sealed class IronWillCard : MayhemCard
    {
        protected override string Id { get { return "iron_will"; } }
        protected override string Title { get { return "Iron Will"; } }
        protected override string Desc { get { return "Stubborn to the bone. You take hits and block again sooner."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Health", "+30%"),
            Stat(true, "Block cooldown", "-15%")
        }; } }

        /// <summary>
        /// Health 1.3 pairs with "+30%". Cooldown multiplier 0.85 pairs with "-15%". This card
        /// scales the cooldown through cdMultiplier, while Banana Peel adds seconds through cdAdd.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = 1.3f;
            block.cdMultiplier = 0.85f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name matches Id.
            Sfx.Cue("iron_will", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<MmIronWillEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
