/*
 * Steers card draw odds by writing a weight onto each pooled card's RarityLib modifier. Poll
 * watches the current offer and keeps a decaying count per card name. Apply multiplies each card's
 * cached base weight by a freshness factor taken from that count and writes the result as the
 * modifier. Report logs the draw shares that result. NewGame clears the per-game caches, so base
 * weights and skip decisions are worked out again in the next game's first Apply.
 */
using System;
using System.Collections.Generic;
using MildMayhem.Cards;
using RarityLib.Utils;
using UnityEngine;

namespace MildMayhem.Effects
{
    // Card draw weights. Each card starts from its own base weight. Cards that
    // were offered recently are drawn less often, and they recover as later
    // offers come in. RarityLib rebuilds what it hands out from its record of
    // the cards, so the weight is written onto that record.
    internal static class CardOdds
    {
        /// <summary>
        /// Decaying count of how often each card name has been offered. Values shrink by 0.85 per
        /// new offer, but entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, float> Offered = new Dictionary<string, float>();
        /// <summary>
        /// Base weight per card name, worked out on the card's first Apply of a game and reused
        /// after that.
        /// </summary>
        private static readonly Dictionary<string, float> BaseWeight = new Dictionary<string, float>();
        /// <summary>
        /// Names Apply leaves untouched for the rest of the game: stock cards when equalizing is
        /// off, and stock cards with a foreign weight or no positive standard rarity.
        /// </summary>
        private static readonly HashSet<string> Skip = new HashSet<string>();
        /// <summary>
        /// Stock cards whose weight this code has written. Kept across games, since that weight
        /// then no longer reads as the standard 1.
        /// </summary>
        private static readonly HashSet<string> Equalized = new HashSet<string>();
        /// <summary>
        /// Sorted, joined names of the last offer seen, so the same offer polled again adds
        /// nothing.
        /// </summary>
        private static string lastOffer = "";
        private static float pollAt;

        public static void NewGame()
        {
            Offered.Clear();
            BaseWeight.Clear();
            Skip.Clear();
            lastOffer = "";
        }

        public static void Poll()
        {
            // Checks at most four times a second of real time, unaffected by time scale.
            if (Time.unscaledTime < pollAt) return;
            pollAt = Time.unscaledTime + 0.25f;
            try
            {
                List<string> names = CardRerolls.OfferedNames();
                if (names.Count == 0) return;
                // Sorted so the same cards in another order give the same key.
                names.Sort();
                string key = string.Join("|", names.ToArray());
                if (key == lastOffer) return;
                lastOffer = key;
                // The memory of past offers fades with every new offer.
                foreach (string k in new List<string>(Offered.Keys))
                    Offered[k] *= 0.85f;
                // Each offered name gains 1 after the decay, and a name listed twice gains 2.
                // Example: a card at 1 that is offered again becomes 0.85 + 1 = 1.85.
                foreach (string name in names)
                {
                    Offered.TryGetValue(name, out float v);
                    Offered[name] = v + 1f;
                }
            }
            catch (Exception e) { Guard.Report("offer poll", e); }
        }

        /// <summary>
        /// Multiplier from the offer count: 1.25 for cards unseen or faded to 0.01 or less, else 1
        /// / (1 + 0.9 × count) with a floor of 0.2. Count 1 gives about 0.53, and a count of about
        /// 4.45 or more hits the floor. A single offer fades below 0.01 after 29 later offers, and
        /// the card then gets 1.25 again.
        /// </summary>
        private static float Freshness(string name)
        {
            if (!Offered.TryGetValue(name, out float offered) || offered <= 0.01f) return 1.25f;
            return Mathf.Max(0.2f, 1f / (1f + 0.9f * offered));
        }

        public static void Apply()
        {
            try
            {
                List<CardInfo> pool = CardRerolls.ActivePool();
                if (pool.Count == 0) return;
                int changed = 0;
                foreach (CardInfo card in pool)
                {
                    string name = GameApi.CardName(card);
                    // Cards with no name, or already marked to skip, keep whatever weight they
                    // have.
                    if (string.IsNullOrEmpty(name) || Skip.Contains(name)) continue;
                    if (!BaseWeight.TryGetValue(name, out float baseWeight))
                    {
                        MayhemCard mc = card.gameObject.GetComponent<MayhemCard>();
                        if (mc != null)
                        {
                            // Mayhem cards take their own multiplier as base weight.
                            baseWeight = mc.OddsMultiplier;
                        }
                        else if (Plugin.EqualizeAll)
                        {
                            // A stock card whose weight is already non-standard, and not written by an
                            // earlier game here, belongs to another mod's scheme.
                            float orig = RarityUtils.GetCardRarityModifier(card);
                            float standard = RarityUtils.GetRarityData(card.rarity).calculatedRarity;
                            // Skipped when the modifier is neither 1 nor one written here in an
                            // earlier game, or when the standard rarity is not positive, which
                            // also keeps 1 / standard defined.
                            if (!(Mathf.Approximately(orig, 1f) || Equalized.Contains(name)) || standard <= 0f)
                            {
                                Skip.Add(name);
                                continue;
                            }
                            // Cancels the rarity tier. As Report counts it, standard × (1 /
                            // standard) = 1, so a fresh stock card weighs 1.25 whatever its
                            // rarity. Example: standard 0.4 gives base 2.5 and a written modifier
                            // of 3.125.
                            baseWeight = 1f / standard;
                            Equalized.Add(name);
                        }
                        else
                        {
                            Skip.Add(name);
                            continue;
                        }
                        BaseWeight[name] = baseWeight;
                    }
                    float weight = baseWeight * Freshness(name);
                    // Writes only when the weight moved by 0.001 or more, so changed counts real
                    // updates.
                    if (Mathf.Abs(RarityUtils.GetCardRarityModifier(card) - weight) < 0.001f) continue;
                    RarityUtils.SetCardRarityModifier(card, weight);
                    changed++;
                }
                // reports rises on every call, so the first three calls always log and calls four
                // to eleven log only if some weight changed.
                if (reports++ < 3 || (changed > 0 && reports < 12)) Report(pool, changed);
            }
            catch (Exception e) { Guard.Report("card odds", e); }
        }

        private static int reports;

        private static void Report(List<CardInfo> pool, int changed)
        {
            float total = 0f, ours = 0f, weakest = float.MaxValue, strongest = 0f;
            int found = 0;
            foreach (CardInfo card in pool)
            {
                // Draw weight as the tier's calculated rarity times the card's modifier. Each
                // share below is taken against the pool total, with ? shown when that total is
                // zero.
                float rarity = RarityUtils.GetRarityData(card.rarity).calculatedRarity * RarityUtils.GetCardRarityModifier(card);
                total += rarity;
                if (rarity < weakest) weakest = rarity;
                if (rarity > strongest) strongest = rarity;
                if (card.gameObject.GetComponent<MayhemCard>() != null)
                {
                    found++;
                    ours += rarity;
                }
            }
            Plugin.Log.LogInfo("card odds: " + changed + " weights set, " + found + " of " + 100 + " Mild Mayhem cards in the pool (" + pool.Count + " cards in total), "
                + (total > 0f ? (ours / total * 100f).ToString("0.0") : "?") + "%"
                + " of all draws, weakest card "
                + (total > 0f ? (weakest / total * 100f).ToString("0.00") : "?") + "%, strongest card "
                + (total > 0f ? (strongest / total * 100f).ToString("0.00") : "?") + "% per draw");
            if (found != 100) Plugin.Log.LogWarning("card odds: some Mild Mayhem cards are missing from the pool (disabled in the card menu?)");
        }
    }
}
