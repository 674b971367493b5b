using MildMayhem.Art;
using UnboundLib.Cards;
using UnityEngine;

namespace MildMayhem.Cards
{
    /// <summary>
    /// The order runs from mildest to wildest. Each tier maps to a rarity name and a default pick
    /// chance below.
    /// </summary>
    public enum Tier { Mild, Wild, Mayhem }

    /// <summary>
    /// Base for every card in the set. Subclasses give Id, Title and Desc. Level drives both the
    /// rarity and the default odds.
    /// </summary>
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
        /// Mild is 1, Wild 0.93, Mayhem 0.85. Subclasses may override the value directly, as two
        /// Mayhem cards do.
        /// </summary>
        public virtual float OddsMultiplier => Level == Tier.Mild ? Tuning.OddsStandard : Level == Tier.Wild ? Tuning.OddsWild : Tuning.OddsMayhem;

        protected override string GetTitle() => Title;
        protected override string GetDescription() => Desc;

        protected virtual string ArtName => null;

        /// <summary>
        /// With no ArtName, the card's frames come from CardArt; art is loaded per Id, so each Id
        /// must match its frame file names. When there are none, an empty object with a
        /// RectTransform stands in as the art. DontDestroyOnLoad keeps the ArtName art and the empty
        /// object alive across scene loads; CardArt objects already live under its own holder.
        /// </summary>
        protected override GameObject GetCardArt()
        {
            if (ArtName == null)
            {
                var frames = CardArt.Get(Id);
                if (frames != null) return frames;
            }
            var source = ArtName != null
                ? Visuals.ImageBank.CardArt(ArtName)
                : new GameObject("mm_noart", typeof(RectTransform));
            Object.DontDestroyOnLoad(source);
            return source;
        }

        /// <summary>
        /// Rarity is looked up by name, so the three name constants must match the names the
        /// rarities are registered under.
        /// </summary>
        protected override CardInfo.Rarity GetRarity() =>
            RarityLib.Utils.RarityUtils.GetRarity(Level == Tier.Mild ? MildName : Level == Tier.Wild ? WildName : MayhemName);

        protected override CardInfoStat[] GetStats() => StatList;
        protected override CardThemeColor.CardThemeColorType GetTheme() => Theme;

        public override string GetModName() => "MILD";

        protected static CardInfoStat Stat(bool isPositive, string effect, string amount)
        {
            // notAssigned keeps the free-text amount string as the value shown on the card.
            return new CardInfoStat
            {
                positive = isPositive,
                stat = effect,
                amount = amount,
                simepleAmount = CardInfoStat.SimpleAmount.notAssigned
            };
        }
    }
}
