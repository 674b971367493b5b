/*
 * Defines the Wobbly Rounds card. SetupCard raises the gun's damage and projectile speed values.
 * OnAddCard cues the card's sound, then attaches WobblyEffect through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: bullets that wobble on their way.</summary>
    public sealed class WobblyRoundsCard : MayhemCard
    {
        protected override string Id { get { return "wobbly_rounds"; } }
        protected override string Title { get { return "Wobbly Rounds"; } }
        protected override string Desc { get { return "Bullets that cannot walk in a straight line. Works with the normal Homing card."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.FirepowerYellow; } }

        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Damage", "+20%"),
            Stat(true, "Bullet speed", "+10%")
        }; } }

        /// <summary>
        /// Damage 1.2 pairs with the "+20%" line, and projectile speed 1.1 pairs with "+10%". Both
        /// lines are marked as bonuses.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = 1.2f;
            gun.projectileSpeed = 1.1f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name is the same string as Id. It plays at the player's position before the
            // effect is attached.
            Sfx.Cue("wobbly_rounds", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<WobblyEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
