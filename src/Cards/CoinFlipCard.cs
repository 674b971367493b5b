/*
 * Defines the Coin Flip card. It leaves SetupCard empty and relies on CoinFlipEffect, which
 * OnAddCard attaches through MayhemEffect.Apply once the card's sound has been cued at the player.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: random damage per magazine.</summary>
    public sealed class CoinFlipCard : MayhemCard
    {
        protected override string Id { get { return "coin_flip"; } }
        protected override string Title { get { return "Coin Flip"; } }
        protected override string Desc { get { return "Every magazine is a gamble. Heads wins big, tails barely sulks."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.TechWhite; } }

        /// <summary>
        /// The heads and tails percentages are display strings. The first Stat argument marks heads
        /// as the bonus and tails as the drawback, but no value here reaches the effect.
        /// </summary>
        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Damage on heads", "+40%"),
            Stat(false, "Damage on tails", "-20%")
        }; } }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name repeats Id.
            Sfx.Cue("coin_flip", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<CoinFlipEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
