// Stand-in for RarityLib: the rarity table (vanilla three plus added tiers) and per-card draw weight modifiers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RarityLib.Utils
{
    public class Rarity
    {
        public string name;
        public float relativeRarity;
        // relativeRarity divided by the largest relativeRarity in the table, so Common is 1 and
        // Uncommon 0.4 (src/Effects/CardOdds.cs equalizes a card by 1 / calculatedRarity).
        public float calculatedRarity;
        public Color color;
        public Color colorOff;

        public Rarity(string name, float relativeRarity, Color color, Color colorOff)
        {
            this.name = name;
            this.relativeRarity = relativeRarity;
            this.color = color;
            this.colorOff = colorOff;
        }
    }

    public static class RarityUtils
    {
        private static readonly List<Rarity> rarities = new List<Rarity>
        {
            new Rarity("Common", 1f, Color.white, Color.gray),
            new Rarity("Uncommon", 0.4f, Color.cyan, Color.gray),
            new Rarity("Rare", 0.1f, Color.magenta, Color.gray)
        };

        private static readonly Dictionary<CardInfo, float> modifiers = new Dictionary<CardInfo, float>();

        static RarityUtils()
        {
            Recalculate();
        }

        // Adds a tier and returns its CardInfo.Rarity value (3, 4, ...); a name already there returns that tier.
        public static int AddRarity(string name, float relativeRarity, Color color, Color colorOff)
        {
            int known = IndexOf(name);
            if (known >= 0) return known;
            rarities.Add(new Rarity(name, relativeRarity, color, colorOff));
            Recalculate();
            return rarities.Count - 1;
        }

        // By name, ignoring case; an unknown name gives Common.
        public static CardInfo.Rarity GetRarity(string rarityName)
        {
            int i = IndexOf(rarityName);
            return (CardInfo.Rarity)(i >= 0 ? i : 0);
        }

        // An unknown rarity gives Common's data.
        public static Rarity GetRarityData(CardInfo.Rarity rarity)
        {
            int i = (int)rarity;
            return i >= 0 && i < rarities.Count ? rarities[i] : rarities[0];
        }

        public static float GetCardRarityModifier(CardInfo card)
        {
            float m;
            return card != null && modifiers.TryGetValue(card, out m) ? m : 1f;
        }

        public static void SetCardRarityModifier(CardInfo card, float modifier)
        {
            if (card != null) modifiers[card] = modifier;
        }

        // How likely a card is drawn, relative to the others: its rarity's relativeRarity times its modifier.
        public static float DrawWeight(CardInfo card)
        {
            if (card == null) return 0f;
            return GetRarityData(card.rarity).relativeRarity * GetCardRarityModifier(card);
        }

        private static int IndexOf(string name)
        {
            if (name == null) return -1;
            for (int i = 0; i < rarities.Count; i++)
                if (string.Equals(rarities[i].name, name, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        private static void Recalculate()
        {
            float max = 0f;
            foreach (var r in rarities) max = Mathf.Max(max, r.relativeRarity);
            foreach (var r in rarities) r.calculatedRarity = max > 0f ? r.relativeRarity / max : 0f;
        }
    }
}
