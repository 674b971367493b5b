/*
 * Defines the Slow Burn card. SetupCard sets one gun value for attack speed. OnAddCard cues the
 * card's sound and attaches SlowBurnEffect through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: holding fire charges a much harder next shot, at a lower fire rate.</summary>
    public sealed class SlowBurnCard : MayhemCard
    {
        protected override string Id { get { return "slow_burn"; } }
        protected override string Title { get { return "Slow Burn"; } }
        protected override string Desc { get { return "Patience is a weapon. Hold your fire to charge the next shot."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.DestructiveRed; } }

        /// <summary>
        /// The 4 second idle time and the "+60%" bonus are display text. Only the fire-rate line
        /// has a value set in SetupCard.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Damage after 4s idle", "+60%"),
            Stat(false, "Fire rate", "-15%")
        }; } }

        /// <summary>
        /// attackSpeed 1.15 pairs with the "-15%" fire rate line. A larger number here sits beside
        /// a lower fire rate in the card text.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            gun.attackSpeed = 1.15f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue string is the same as Id.
            Sfx.Cue("slow_burn", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<SlowBurnEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
