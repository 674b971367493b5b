/*
 * Holds the last gift card's fixed text, red theme, tier and single stat line. When the card is
 * added, it cues "last_gift" at the player's position and then applies MmLastGiftEffect through
 * MayhemEffect.Apply with the player's gun, ammo, data and block.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// When you die you explode, hurting enemies around you.
    /// </summary>
    public sealed class LastGiftCard : MayhemCard
    {
        protected override string Id => "last_gift";
        protected override string Title => "Last Gift";
        protected override string Desc => "When you die, you blow up.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// The one line gives 40% explosion damage on death. It is display text only; nothing in
        /// this class works out or deals that damage.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "40%", effect: "Explosion damage on death"),
        };

        /// <summary>
        /// No stats are changed at setup, so the card is purely an added effect.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("last_gift", player.transform.position);
            MayhemEffect.Apply<MmLastGiftEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
