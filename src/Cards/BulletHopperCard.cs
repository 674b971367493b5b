/*
 * Registers a cold-blue Wild-tier card whose whole behaviour comes from BulletHopperEffect. The
 * Id, Title, Desc, Level, Theme and StatList properties supply what the card shows, and SetupCard
 * changes no stats. OnAddCard is where behaviour is attached: when a player takes the card, the
 * effect is applied with that player's gun, ammo, data and block.
 */
using MildMayhem.Effects;

namespace MildMayhem.Cards
{
    /// Block while your bullet is in flight and you snap to it.
    public sealed class BulletHopperCard : MayhemCard
    {
        protected override string Id         => "bullet_hopper";
        protected override string Title      => "Bullet Hopper";
        protected override string Desc       => "Block while a bullet is flying and you teleport to it.";
        protected override Tier Level        => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.ColdBlue;

        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true,  "Block", "Teleport to bullet"),
            Stat(false, "Needs", "A bullet in flight"),
            Stat(true,  "Synergy", "Mobility cards"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
                                       CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block,
                                       CharacterStatModifiers characterStats)
        {
            // No stat is changed for this card, so the hop comes wholly from the effect attached
            // here.
            MayhemEffect.Apply<BulletHopperEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
