/*
 * Defines the Dead Man's Coin card, a Mayhem-tier purple card that plays its cue on pickup and
 * applies DeadMansCoinEffect through MayhemEffect.Apply. Unlike Pirate, Tableflip and D100, it
 * overrides its pick odds with Tuning.OddsMayhem.
 */
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class DeadMansCoinCard : MayhemCard
    {
        protected override string Id => "dead_mans_coin";
        protected override string Title => "Dead Man's Coin";
        protected override string Desc => "Every time you die, a coin is flipped. Heads: you get right back up. Tails: you stay down. Only one revive per fight.";
        protected override Tier Level => Tier.Mayhem;
        public override float OddsMultiplier => Tuning.OddsMayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Revive chance", "50%"), Stat(true, "Revives per fight", "1") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // Marks the card as non-stackable, as the three reroll cards also do.
            cardInfo.allowMultiple = false;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("dead_mans_coin", player.transform.position);
            Effects.MayhemEffect.Apply<Effects.DeadMansCoinEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
