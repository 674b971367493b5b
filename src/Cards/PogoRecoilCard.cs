/*
 * Defines a Mild-tier mobility card. SetupCard grants a jump bonus, and OnAddCard attaches
 * PogoRecoilEffect, which pushes the player opposite their aim after a volley fired while
 * airborne.
 */
using MildMayhem.Effects;

namespace MildMayhem.Cards
{
    /// Every shot fired in the air kicks you the other way.
    public sealed class PogoRecoilCard : MayhemCard
    {
        protected override string Id         => "pogo_recoil";
        protected override string Title      => "Pogo Recoil";
        protected override string Desc       => "Shooting in mid-air kicks you the other way. Hop across the whole arena.";
        protected override Tier Level        => Tier.Mild;
        protected override CardThemeColor.CardThemeColorType Theme =>
            CardThemeColor.CardThemeColorType.ColdBlue;

        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true,  "Jump height", "+10%"),
            Stat(true,  "Air recoil", "Shoot to hop"),
            Stat(true,  "Synergy", "Mobility cards"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
                                       CharacterStatModifiers statModifiers, Block block)
        {
            // 1.1 is 1 + 0.10, pairing with the '+10%' jump height line; the recoil itself needs
            // no stat.
            statModifiers.jump = 1.1f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
                                       HealthHandler health, Gravity gravity, Block block,
                                       CharacterStatModifiers characterStats)
        {
            // Whether the player is grounded is checked inside the effect, not here.
            MayhemEffect.Apply<PogoRecoilEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
