/*
 * This is the only card among these that changes gun stats in SetupCard, besides holding display
 * data. On pickup it cues "rocket_launcher" at the player and then applies MmRocketLauncherEffect
 * with the player's gun, ammo, data and block. The stat lines for the gun changes match the values
 * SetupCard writes.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Each bullet is a rocket that explodes where it ends up.
    /// Big splash, very knocky, but the gun itself is weaker.
    /// </summary>
    public sealed class RocketLauncherCard : MayhemCard
    {
        protected override string Id => "rocket_launcher";
        protected override string Title => "Rocket Launcher";
        protected override string Desc => "Your bullets are rockets that explode where they end.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        /// <summary>
        /// Two lines are positive (splash and knockback) and three are drawbacks. Four of the five
        /// stats match assignments in SetupCard below.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "14%", effect: "Splash damage"),
            Stat(isPositive: true, amount: "+40%", effect: "Knockback"),
            Stat(isPositive: false, amount: "-15%", effect: "Damage"),
            Stat(isPositive: false, amount: "-20%", effect: "Bullet speed"),
            Stat(isPositive: false, amount: "+0.3s", effect: "Reload time"),
        };

        /// <summary>
        /// The values follow the stat lines: 0.85 is 1 minus 15% damage, 0.8 is 1 minus 20% bullet
        /// speed, 1.4 is 1 plus 40% knockback. reloadTimeAdd adds a flat 0.3, matching "+0.3s". The
        /// 14% splash has no matching field here.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = 0.85f;
            gun.projectileSpeed = 0.8f;
            // This is an added amount rather than a multiplier, so its neutral value is 0, not 1.
            gun.reloadTimeAdd = 0.3f;
            gun.knockback = 1.4f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("rocket_launcher", player.transform.position);
            MayhemEffect.Apply<MmRocketLauncherEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
