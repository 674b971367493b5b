using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// Mr. Meeseeks' behaviour lives in MeeseeksEffect. The "25s" stat and the description are text
    /// only, so they must match the effect by hand.
    /// </summary>
    public sealed class MrMeeseeksCard : MayhemCard
    {
        protected override string Id => "mr_meeseeks";
        protected override string Title => "Mr. Meeseeks";
        protected override string Desc => "Summons a Mr. Meeseeks every fight. He shoots for you, gets more desperate every second and pops after 25 seconds.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DefensiveBlue;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Lifetime", "25s") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block) {}
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("mr_meeseeks", player.transform.position);
            // Apply is called again for each extra copy picked.
            Effects.MayhemEffect.Apply<Effects.MeeseeksEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
