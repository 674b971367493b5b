/*
 * Holds the toxic rain card's fixed display data: id, title, description, Wild tier and
 * poison-green theme. On pickup it plays the "toxic_rain" cue at the player and then calls
 * MayhemEffect.Apply for MmToxicRainEffect with the player's gun, ammo, data and block. SetupCard
 * leaves stats unchanged.
 */
using MildMayhem.Effects;
using MildMayhem.Visuals;
using UnityEngine;
using UnboundLib.Cards;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Every few seconds, poisonous rain falls around enemies.
    /// </summary>
    public sealed class ToxicRainCard : MayhemCard
    {
        protected override string Id => "toxic_rain";
        protected override string Title => "Toxic Rain";
        protected override string Desc => "Every 11 seconds poisonous rain falls around your enemies.";
        protected override Tier Level => Tier.Wild;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.PoisonGreen;
        /// <summary>
        /// Each of the twelve drops lists 3% hit damage plus 8% poison, so by the text alone twelve
        /// hits would be 36% plus 96% poison. Nothing here reads these numbers.
        /// </summary>
        protected override CardInfoStat[] StatList => new CardInfoStat[]
        {
            Stat(isPositive: true, amount: "12", effect: "Drops every 11s"),
            Stat(isPositive: true, amount: "3%", effect: "Damage each"),
            Stat(isPositive: true, amount: "8%", effect: "Poison each"),
        };

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Sfx.Cue("toxic_rain", player.transform.position);
            MayhemEffect.Apply<MmToxicRainEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
