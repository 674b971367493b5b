/*
 * Defines three Mayhem-tier cards, Pirate, Tableflip and D100, that change existing cards instead
 * of attaching an effect component. Each marks itself non-stackable, plays its own sound cue at
 * the picking player, and queues the matching RerollKind for that player with CardRerolls.Queue,
 * leaving the reroll itself to that queue. Their titles are public constants so other code can
 * name the cards without an instance.
 */
using System.Collections.Generic;
using MildMayhem.Effects;
using UnboundLib;
using UnboundLib.Utils.UI;
using UnityEngine;

namespace MildMayhem.Cards
{
    public sealed class PirateCard : MayhemCard
    {
        /// <summary>
        /// Title returns this constant, so the displayed name and any lookup by CardTitle stay in
        /// step.
        /// </summary>
        public const string CardTitle = "Pirate";
        protected override string Id => "pirate";
        protected override string Title => CardTitle;
        protected override string Desc => "When you pick this card you steal a random card from an enemy. They lose it, you keep it.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Cards stolen", "1") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = false;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("pirate", player.transform.position);
            // No effect component is applied here; the card's whole action is the queued Pirate
            // request for this player.
            CardRerolls.Queue(RerollKind.Pirate, player);
        }
    }

    public sealed class TableflipCard : MayhemCard
    {
        public const string CardTitle = "Tableflip";
        protected override string Id => "tableflip";
        protected override string Title => CardTitle;
        protected override string Desc => "Flip the table! Every card of every player is rerolled into a random card of the same rarity.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.DestructiveRed;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Cards rerolled", "All") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = false;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("tableflip", player.transform.position);
            CardRerolls.Queue(RerollKind.Tableflip, player);
        }
    }

    public sealed class D100Card : MayhemCard
    {
        public const string CardTitle = "D100";
        protected override string Id => "d100";
        protected override string Title => CardTitle;
        protected override string Desc => "Roll the die: all your other cards are rerolled into random cards of any rarity.";
        protected override Tier Level => Tier.Mayhem;
        protected override CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override CardInfoStat[] StatList => new[] { Stat(true, "Cards rerolled", "All yours"), Stat(false, "Result", "Up to the die") };
        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = false;
        }
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Visuals.Sfx.Cue("d100", player.transform.position);
            // D100 passes its own RerollKind; which cards count as the player's other cards is
            // decided by the reroll handler, not here.
            CardRerolls.Queue(RerollKind.D100, player);
        }
    }
}
