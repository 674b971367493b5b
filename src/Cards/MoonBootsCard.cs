/*
 * Defines the Moon Boots card. SetupCard sets lower gravity, higher jump and lower health values
 * on the character modifiers. OnAddCard plays the card's sound, then attaches MoonBootsEffect
 * through MayhemEffect.Apply.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>Mild Mayhem: floaty, easy to keep airborne, a bit fragile.</summary>
    public sealed class MoonBootsCard : MayhemCard
    {
        protected override string Id { get { return "moon_boots"; } }
        protected override string Title { get { return "Moon Boots"; } }
        protected override string Desc { get { return "Floaty and bouncy, but a bit fragile."; } }
        protected override Tier Level { get { return Tier.Mild; } }
        protected override CardThemeColor.CardThemeColorType Theme { get { return CardThemeColor.CardThemeColorType.EvilPurple; } }

        protected override CardInfoStat[] StatList { get { return new[]
        {
            Stat(true, "Gravity", "-25%"),
            Stat(true, "Jump height", "+15%"),
            Stat(false, "Health", "-15%")
        }; } }

        /// <summary>
        /// Each value pairs with a StatList line: gravity 0.75 with "-25%", jump 1.15 with "+15%",
        /// and health 0.85 with "-15%". Gravity is marked as a bonus there even though its number
        /// goes down.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.gravity = 0.75f;
            statModifiers.jump = 1.15f;
            statModifiers.health = 0.85f;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The cue name matches Id.
            Sfx.Cue("moon_boots", player.transform.position, 0.5f, 1f, 0f);
            MayhemEffect.Apply<MoonBootsEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
