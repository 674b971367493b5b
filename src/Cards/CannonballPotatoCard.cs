/*
 * Defines the Cannonball Potato card. SetupCard writes three gun values. OnAddCard plays the
 * card's sound at the player's position, then attaches CannonballEffect through
 * MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: slow, heavy, hard-hitting bullets.</summary>
    public sealed class CannonballPotatoCard : MayhemCard
    {
        protected override string Id { get { return "cannonball_potato"; } }
        protected override string Title { get { return "Cannonball Potato"; } }
        protected override string Desc { get { return "Heavy, slow, and extremely offended. Fires real cannonballs."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.NatureBrown; } }

        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Damage", "+90%"),
            Stat(false, "Bullet speed", "-25%"),
            Stat(false, "Reload time", "+0.3s")
        }; } }

        /// <summary>
        /// Each value pairs with a StatList line by hand: damage 1.9 with "+90%", projectile speed
        /// 0.75 with "-25%", and reload addition 0.3 with "+0.3s". Changing a number here means
        /// editing the matching text as well.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = 1.9f;
            gun.projectileSpeed = 0.75f;
            gun.reloadTimeAdd = 0.3f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue string repeats Id.
            Sfx.Cue("cannonball_potato", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<CannonballEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
