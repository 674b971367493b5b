/*
 * Defines a Mild-tier card whose StatList promises a 30% heal at a random spot. SetupCard changes
 * nothing, and OnAddCard attaches PizzaEffect, which runs the 12-second drop timer for this
 * player.
 */
using MildMayhem.Effects;

namespace MildMayhem.Cards
{
    /// A pizza falls now and then. Catch it and eat it.
    public sealed class PizzaDeliveryCard : MayhemCard
    {
        protected override string Id         => "pizza_delivery";
        protected override string Title      => "Pizza Delivery";
        protected override string Desc       => "Every 12 seconds a pizza falls from the sky. Grab it to heal.";
        protected override Tier Level        => Tier.Mild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.FirepowerYellow;

        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true,  "Heal", "30% health"),
            Stat(false, "Delivery", "Random spot"),
            Stat(true,  "Synergy", "Guard cards"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
                                       CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block,
                                       CharacterStatModifiers characterStats)
        {
            // The heal amount and the timing live in the effect; this call only ties the effect to
            // the player who takes the card.
            MayhemEffect.Apply<PizzaEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
