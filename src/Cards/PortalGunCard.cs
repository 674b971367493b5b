using MildMayhem.Effects;

namespace MildMayhem.Cards
{
    /// A block opens two portals, one by you and one by the nearest enemy. Step from one into the other to
    /// hop, and enemy shots that go in either come out the other way.
    public sealed class PortalGunCard : MayhemCard
    {
        protected override string Id => "portal_gun";
        protected override string Title => "Portal Gun";
        protected override string Desc => "Block to open two portals: one by you, one by your enemy. Walk through to hop across, and enemy shots get sent back.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.PoisonGreen;

        /// <summary>
        /// "10s" and "7s" repeat PortalGunEffect's Cooldown and Duration, so update them together.
        /// </summary>
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Portals", "Block, every 10s"),
            Stat(true, "Enemy shots", "Sent back"),
            Stat(false, "Duration", "7s"),
            Stat(true, "Synergy", "Mobility cards"),
        };

        /// <summary>
        /// No stats change. The portals come only from PortalGunEffect.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block) { }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The effect opens the portals on block and handles hopping and redirection.
            MayhemEffect.Apply<PortalGunEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
