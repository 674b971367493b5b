/*
 * Defines the Rubber Rounds card. SetupCard writes a bounce count, a projectile speed value and a
 * damage value on the gun. OnAddCard plays the card's sound, then attaches MmRubberRoundsEffect
 * through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: bullets bounce once and fly a bit faster for slightly less damage.</summary>
    public sealed class RubberRoundsCard : MayhemCard
    {
        protected override string Id { get { return "rubber_rounds"; } }
        protected override string Title { get { return "Rubber Rounds"; } }
        protected override string Desc { get { return "Bullets that refuse to stay stuck in a wall."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.NatureBrown; } }

        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Bounces", "+1"),
            Stat(true, "Bullet speed", "+10%"),
            Stat(false, "Damage", "-5%")
        }; } }

        /// <summary>
        /// reflects is a whole count, so 1 matches the "+1" bounce line. Projectile speed 1.1
        /// matches "+10%", and damage 0.95 matches "-5%".
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            gun.reflects = 1;
            gun.projectileSpeed = 1.1f;
            gun.damage = 0.95f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name repeats Id. The sound plays at the player's position before the effect
            // is attached.
            Sfx.Cue("rubber_rounds", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<MmRubberRoundsEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
