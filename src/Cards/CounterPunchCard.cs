/*
 * Defines a Wild-tier defensive card. Its properties describe it, SetupCard charges a
 * block-cooldown cost, and OnAddCard attaches CounterPunchEffect, which supplies the post-block
 * shot boost listed in StatList.
 */
using MildMayhem.Effects;

namespace MildMayhem.Cards
{
    /// A block arms you. Your next shot lands harder and flies faster.
    public sealed class CounterPunchCard : MayhemCard
    {
        protected override string Id         => "counter_punch";
        protected override string Title      => "Counter Punch";
        protected override string Desc       => "A well-timed block loads your next shot with spite.";
        protected override Tier Level        => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.DefensiveBlue;

        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true,  "Shot after block", "+80% dmg, +30% speed"),
            Stat(false, "Block cooldown", "+0.15s"),
            Stat(true,  "Synergy", "Guard cards"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
                                       CharacterStatModifiers statModifiers, Block block)
        {
            // Pairs with the '+0.15s' block cooldown line shown in StatList and is the card's only
            // cost.
            block.cdAdd = 0.15f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block,
                                       CharacterStatModifiers characterStats)
        {
            // The +80% damage and +30% speed are computed in the effect's Mod, not set as stats
            // here.
            MayhemEffect.Apply<CounterPunchEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
