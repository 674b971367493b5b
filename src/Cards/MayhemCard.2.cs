using MildMayhem.Art;
using RarityLib.Utils;
using UnboundLib.Cards;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The order runs from mildest to wildest. Each tier maps to a rarity name and a default pick
    /// chance below.
    /// </summary>
    public enum Tier { Mild, Wild, Mayhem }

    public abstract class MayhemCard : CustomCard
    {
        public const string MildName = "Mild";
        public const string WildName = "Wild";
        public const string MayhemName = "Mayhem";

        protected abstract string Id { get; }
        protected abstract string Title { get; }
        protected abstract string Desc { get; }
        protected virtual Tier Level => Tier.Mild;
        protected virtual CardThemeColor.CardThemeColorType Theme => CardThemeColor.CardThemeColorType.TechWhite;
        protected virtual CardInfoStat[] StatList => new CardInfoStat[0];

        /// <summary>
        /// Default odds are Mild 1, Wild 0.93 and Mayhem 0.85. Subclasses may override this value.
        /// </summary>
        public virtual float OddsMultiplier => Level == Tier.Mild ? 1f : Level == Tier.Wild ? 0.93f : 0.85f;

        protected override string GetTitle() => Title;
        protected override string GetDescription() => Desc;
        /// <summary>
        /// Art is loaded per Id, so each Id must match its frame file names.
        /// </summary>
        protected override GameObject GetCardArt() => CardArt.Get(Id);
        /// <summary>
        /// The rarity is looked up by name through RarityLib, so a rarity must already exist under
        /// each of these three names.
        /// </summary>
        protected override CardInfo.Rarity GetRarity()
        {
            string name = Level == Tier.Mild ? MildName : Level == Tier.Wild ? WildName : MayhemName;
            return RarityUtils.GetRarity(name);
        }
        protected override CardInfoStat[] GetStats() => StatList;
        protected override CardThemeColor.CardThemeColorType GetTheme() => Theme;
        public override string GetModName() => "MILD";

        protected static CardInfoStat Stat(bool positive, string name, string amount)
        {
            // notAssigned keeps the free-text amount string as the value shown on the card.
            return new CardInfoStat { positive = positive, stat = name, amount = amount, simepleAmount = CardInfoStat.SimpleAmount.notAssigned };
        }
    }
}
