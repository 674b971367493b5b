/*
 * Defines the Thorn Mail card with its text, stats and red theme. When set up, it raises health by
 * 10%. When a player takes it, it attaches the effect that throws damage they receive back at an
 * enemy.
 */
using MildMayhem.Effects;
using UnboundLib.Cards;
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class ThornMailCard : MayhemCard
    {
        protected override string Id => "thorn_mail";
        protected override string Title => "Thorn Mail";
        protected override string Desc =>
            "Whenever you get hurt, most of the damage is thrown back at your nearest enemy.";
        protected override Tier Level => Tier.Mild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.DestructiveRed;

        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Reflect", "80% of damage taken"),
            Stat(true, "Health", "+10%"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            // Health is a multiplier, so 1.1 gives the +10% shown in the stat list.
            statModifiers.health = 1.1f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo,
            CharacterData data, HealthHandler health, Gravity gravity, Block block,
            CharacterStatModifiers characterStats)
        {
            // The reflection logic lives in ThornMailEffect; the card only attaches it here.
            MayhemEffect.Apply<ThornMailEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
