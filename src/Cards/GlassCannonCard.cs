/*
 * Defines a purely stat-based Mild-tier card. SetupCard sets a damage value and a health value
 * that trade health for damage, and OnAddCard attaches nothing, so no effect runs for this card.
 */
namespace MildMayhem.Cards
{
    /// Straight damage gain, paid for in health. Deliberately tame.
    public sealed class GlassCannonCard : MayhemCard
    {
        protected override string Id         => "glass_cannon";
        protected override string Title      => "Glass Cannon";
        protected override string Desc       => "Hits like a truck, breaks like a window.";
        protected override Tier Level        => Tier.Mild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.DestructiveRed;

        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true,  "Damage", "+45%"),
            Stat(false, "Health", "-25%"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
                                       CharacterStatModifiers statModifiers, Block block)
        {
            // 1.45 is 1 + 0.45, pairing with the '+45%' damage line shown to players.
            gun.damage = 1.45f;
            // 0.75 is 1 - 0.25, pairing with the '-25%' health line shown to players.
            statModifiers.health = 0.75f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block,
                                       CharacterStatModifiers characterStats)
        {
        }
    }
}
