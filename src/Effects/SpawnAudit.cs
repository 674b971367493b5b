/*
 * Logs each Mild Mayhem card in the active draw pool with its rarity name and weight, then a
 * summary of how many of the expected 42 are present and what share of total weight they hold. Run
 * adds every pool card's weight to the total but counts only cards with a MayhemCard component
 * toward the share.
 */
using System;
using System.Collections.Generic;
using RarityLib.Utils;

namespace MildMayhem.Effects {
    /// <summary>
    /// One-shot log of how many Mild Mayhem cards are actually in the pool a draw comes from, and roughly
    /// what share of draws that adds up to.
    /// </summary>
    internal static class SpawnAudit {
        private static bool done;

        public static void Run() {
            if (done) { return; }
            // Set before the work starts, so a run that throws is not retried on a later call.
            done = true;
            try {
                List<CardInfo> pool = CardRerolls.ActivePool();
                int mine = 0;
                float mineWeight = 0f;
                float allWeight = 0f;
                foreach (CardInfo c in pool) {
                    float w = Weight(c);
                    allWeight += w;
                    if (c.GetComponent<MildMayhem.Cards.MayhemCard>() == null) { continue; }
                    mine++;
                    mineWeight += w;
                    Plugin.Log.LogInfo($"spawn {c.cardName}: {RarityName(c)}, weight {w:0.###}");
                }
                // For example, Mild Mayhem weight 3 out of 60 prints 5.0%; if the total weight is
                // zero, ? is printed instead.
                Plugin.Log.LogInfo($"spawn check: {mine} of {42} Mild Mayhem cards are in the draw pool ({pool.Count} cards in total), about {(allWeight > 0f ? (mineWeight / allWeight * 100f).ToString("0.0") : "?")}% of all draws");
                if (mine != 42) {
                    Plugin.Log.LogWarning($"spawn check: some Mild Mayhem cards are missing from the pool (disabled in the card menu?)");
                }
            } catch (Exception e) { Guard.Report("spawn audit", e); }
        }

        private static string RarityName(CardInfo c) {
            try { return RarityUtils.GetRarityData(c.rarity).name; } catch { return c.rarity.ToString(); }
        }

        private static float Weight(CardInfo c) {
            float w = CardRerolls.RarityWeight(c.rarity);
            // If the modifier lookup throws, the plain rarity weight is kept.
            try { w *= RarityUtils.GetCardRarityModifier(c); } catch { }
            return w;
        }
    }
}
