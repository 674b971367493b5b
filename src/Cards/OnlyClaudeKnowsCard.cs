using UnboundLib.Cards;
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class OnlyClaudeKnowsCard : MayhemCard
    {
        protected override string Id => "only_claude_knows";
        protected override string Title => "Only Claude knows what's happening";
        protected override string Desc => "Nobody knows what this does. Possibly everything. Good luck.";
        protected override Tier Level => Tier.Mayhem;
        /// <summary>
        /// Lower than the 0.85 Mayhem default, so this is the least likely card to be offered.
        /// </summary>
        public override float OddsMultiplier => 0.75f;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.MagicPink;
        protected override CardInfoStat[] StatList => new[]
        {
            Stat(true, "Damage", "+100%"), Stat(true, "Health", "+150%"), Stat(true, "Fire rate", "+100%"),
            Stat(true, "Reload time", "-60%"), Stat(true, "Bullets", "+2"), Stat(true, "Bounces", "+3"),
            Stat(true, "Extra jumps", "+2"), Stat(true, "Life steal", "+30%"), Stat(true, "Extra life", "+1")
        };
        /// <summary>
        /// These values act as multipliers or additions on the player's stats. The shown stats are
        /// worked from them: damage 2 reads as +100%, health 2.5 as +150%, attack time 0.5 as +100%
        /// fire rate, and reload 0.4 as -60%. Projectile speed, knockback, ammo, movement, jump and
        /// block changes are not listed on the card.
        /// </summary>
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = false;
            gun.damage = 2f;
            gun.attackSpeed = 0.5f;
            gun.reloadTime = 0.4f;
            gun.projectileSpeed = 1.5f;
            gun.knockback = 1.5f;
            gun.numberOfProjectiles = 2;
            gun.reflects = 3;
            gun.ammo = 6;
            statModifiers.health = 2.5f;
            statModifiers.movementSpeed = 1.4f;
            statModifiers.jump = 1.3f;
            statModifiers.numberOfJumps = 2;
            statModifiers.lifeSteal = 0.3f;
            statModifiers.respawns = 1;
            block.cdMultiplier = 0.4f;
            block.additionalBlocks = 2;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("only_claude_knows", player.transform.position);
            // ChaosEffect is added on top of the stat changes above.
            Effects.MayhemEffect.Apply<Effects.ChaosEffect>(player, gun, gunAmmo, data, block);
        }
    }
}
