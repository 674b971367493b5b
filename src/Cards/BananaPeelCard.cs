/*
 * Defines the Banana Peel card. SetupCard adds a fixed amount to the block cooldown. OnAddCard
 * plays the card's sound at the player, then attaches BananaPeelEffect through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: speed burst and slip after blocking.</summary>
    public sealed class BananaPeelCard : MayhemCard
    {
        protected override string Id { get { return "banana_peel"; } }
        protected override string Title { get { return "Banana Peel"; } }
        protected override string Desc { get { return "Blocking makes you dangerously fast and slippery."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        /// <summary>
        /// These lines are display text. Their first argument is true on bonuses and false on
        /// drawbacks. Only the cooldown line has a value set in SetupCard, where 0.2 pairs with
        /// "+0.2s". The speed and jump lines have no value in this class.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Speed for 2s after block", "+45%"),
            Stat(false, "Jump after block", "-15%"),
            Stat(false, "Block cooldown", "+0.2s")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            block.cdAdd = 0.2f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name is the same string as Id.
            Sfx.Cue("banana_peel", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<BananaPeelEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
