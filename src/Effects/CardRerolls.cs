/*
 * Queues card-changing effects per player (rerolls, a steal and "take everything") and runs them
 * one at a time from a coroutine that rebuilds hands through ModdingUtils card functions found by
 * reflection. Queue and QueueTakeAll add jobs, which are deduplicated per kind and player until
 * ResetGame. Process drains them while Busy turns new requests away. Each job resolves the API,
 * gathers a sorted card pool and builds a Plan of old and final cards, which Apply or ApplyHand
 * writes back by clearing the hand and adding the final list. Random choices use seeds built from
 * the fight number and view ids, and pool and players are sorted first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using BepInEx.Logging;
using MildMayhem.Visuals;
using RarityLib.Utils;
using UnboundLib;
using UnityEngine;

namespace MildMayhem.Effects
{
    internal static class CardRerolls
    {
        /// <summary>
        /// Binding flags for every reflective lookup here, wide enough to reach private and static
        /// members such as CardChoice.instance.
        /// </summary>
        private const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;

        /// <summary>
        /// One queued request. Names is only filled for TakeAll, where it holds the card names
        /// captured when the job was queued.
        /// </summary>
        private sealed class Job
        {
            public RerollKind Kind;
            public Player Who;
            public List<string> Names; // Take everything: what was on offer, by name
        }

        /// <summary>
        /// Old and Final describe a hand before and after a change. BuildPlan keeps them the same
        /// length and index-aligned, which Apply relies on when it logs per-slot swaps. Changed
        /// tells RunJob whether the hand needs rebuilding at all.
        /// </summary>
        private sealed class Plan
        {
            public Player Player;
            public readonly List<CardInfo> Old = new List<CardInfo>();
            public readonly List<CardInfo> Final = new List<CardInfo>();
            public bool Changed;
        }

        /// <summary>
        /// FIFO of pending jobs: Process always takes index 0.
        /// </summary>
        private static readonly List<Job> Jobs = new List<Job>();
        /// <summary>
        /// Keys of the form kind:viewId (or TakeAll:viewId) that have already been queued this
        /// game. It is only cleared by ResetGame.
        /// </summary>
        private static readonly HashSet<string> Done = new HashSet<string>();
        /// <summary>
        /// True while Process is draining Jobs. Queue and QueueTakeAll return early while it is
        /// set, so requests made during processing are dropped rather than queued.
        /// </summary>
        private static bool busy;

        public static bool Busy
        {
            get { return busy; }
        }

        public static bool Pending
        {
            get { return Jobs.Count > 0; }
        }

        /// <summary>
        /// Clears the queue, the one-shot keys and the busy flag together, so every kind can be
        /// queued again for every player.
        /// </summary>
        public static void ResetGame()
        {
            Jobs.Clear();
            Done.Clear();
            busy = false;
        }

        /// <summary>
        /// Does nothing for a null player or while busy. Otherwise it queues at most one job per
        /// kind and player per game.
        /// </summary>
        public static void Queue(RerollKind kind, Player who)
        {
            if (who == null || busy) return;
            var data = who.GetComponent<CharacterData>();
            var key = kind + ":" + GameApi.ViewId(data);
            // HashSet.Add returns false for a key already present, which makes a repeated request
            // a no-op. For example, a second D100 from view id 7 finds its key already stored.
            if (!Done.Add(key))
            {
                return;
            }
            Jobs.Add(new Job { Kind = kind, Who = who });
            Plugin.Log.LogInfo("Reroll queued: " + kind);
        }

        // The cards actually on offer right now, by name
        public static List<string> OfferedNames()
        {
            // Returns an empty list when the reflected fields are missing, when no CardChoice
            // instance exists, or when spawnedCards is not enumerable. Entries without a CardInfo
            // or with an empty name are skipped.
            var names = new List<string>();
            var instanceField = typeof(CardChoice).GetField("instance", Any);
            var spawnedField = typeof(CardChoice).GetField("spawnedCards", Any);
            if (instanceField == null || spawnedField == null) return names;
            var choice = instanceField.GetValue(null);
            var spawned = choice == null ? null : spawnedField.GetValue(choice) as System.Collections.IEnumerable;
            if (spawned == null) return names;
            foreach (var o in spawned)
            {
                var go = o as GameObject;
                var info = go != null ? go.GetComponent<CardInfo>() : null;
                if (info != null && !string.IsNullOrEmpty(GameApi.CardName(info))) names.Add(GameApi.CardName(info));
            }
            return names;
        }

        /// <summary>
        /// Same one-shot rule as Queue, but the card names are captured now. The job then works
        /// from what was offered at this moment, not from whatever is on the table when Process
        /// reaches it.
        /// </summary>
        public static void QueueTakeAll(Player who)
        {
            if (who == null || busy) return;
            var data = who.GetComponent<CharacterData>();
            if (!Done.Add("TakeAll:" + GameApi.ViewId(data))) return; // one shot per game

            // If reading the offer throws, the error is reported and the job is still queued with
            // whatever names were gathered, possibly none. RunTakeAll then takes nothing.
            var names = new List<string>();
            try
            {
                var instanceField = typeof(CardChoice).GetField("instance", Any);
                var spawnedField = typeof(CardChoice).GetField("spawnedCards", Any);
                var choice = instanceField == null ? null : instanceField.GetValue(null);
                var spawned = choice == null || spawnedField == null ? null : spawnedField.GetValue(choice) as System.Collections.IEnumerable;
                if (spawned != null)
                {
                    foreach (var o in spawned)
                    {
                        var go = o as GameObject;
                        var info = go != null ? go.GetComponent<CardInfo>() : null;
                        if (info != null && !string.IsNullOrEmpty(GameApi.CardName(info))) names.Add(GameApi.CardName(info));
                    }
                }
            }
            catch (Exception exc) { Guard.Report("take everything", exc); }

            Jobs.Add(new Job { Kind = RerollKind.TakeAll, Who = who, Names = names });
            Plugin.Log.LogInfo("Take everything queued: " + names.Count + " cards on offer");
        }

        /// <summary>
        /// A coroutine that returns immediately if already running or if nothing is queued. Jobs
        /// are handled strictly in queue order, with a realtime pause before the first job and
        /// after each one.
        /// </summary>
        public static IEnumerator Process()
        {
            if (busy || Jobs.Count == 0) yield break;
            busy = true;
            // WaitForSecondsRealtime counts unscaled time, so the delays hold even if
            // Time.timeScale is changed.
            yield return new WaitForSecondsRealtime(0.6f);
            while (Jobs.Count > 0)
            {
                var job = Jobs[0];
                Jobs.RemoveAt(0);
                RunJob(job);
                yield return new WaitForSecondsRealtime(0.5f);
            }
            // Cleared only after the queue is empty, so Queue keeps rejecting requests for the
            // whole run.
            busy = false;
        }

        // ---------- ModdingUtils facade, by reflection ----------
        private static object api;
        private static MethodInfo removeAll, addCard, isAllowed;
        private static bool apiReady;

        /// <summary>
        /// Logs which reflected members were found. A missing instance is reported as not ready
        /// because ResolveApi is retried when a reroll runs.
        /// </summary>
        public static void Audit()
        {
            ResolveApi();
            Plugin.Log.LogInfo("audit ModdingUtils.Cards.instance: " + (api != null ? "ok" : "not ready yet (checked again when a reroll runs)"));
            Plugin.Log.LogInfo("audit ModdingUtils.Cards.RemoveAllCardsFromPlayer: " + (removeAll != null ? "ok" : "MISSING"));
            Plugin.Log.LogInfo("audit ModdingUtils.Cards.AddCardToPlayer: " + (addCard != null ? "ok" : "MISSING"));
            Plugin.Log.LogInfo("audit ModdingUtils.Cards.PlayerIsAllowedCard: " + (isAllowed != null ? "ok" : "not found (rerolls skip that check)"));
        }

        /// <summary>
        /// Caches only success. A failed lookup returns false and is tried again on the next call,
        /// so a plugin that loads later can still be picked up.
        /// </summary>
        private static bool ResolveApi()
        {
            if (apiReady) return true;
            try
            {
                // Find the class in any loaded assembly, whichever plugin ships it
                Type cards = null;
                // Scans every loaded assembly and takes the first that defines the type. Errors
                // from individual assemblies are swallowed so one bad assembly does not stop the
                // search.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type found = null;
                    try { found = assembly.GetType("ModdingUtils.Utils.Cards", false); } catch { }
                    if (found != null) { cards = found; break; }
                }
                if (cards == null) return false;

                // Method slots are reset before each attempt so a partial result from an earlier
                // failed call cannot mix with this one.
                removeAll = null; addCard = null; isAllowed = null;
                // Accepts either casing, as a static field or a static property, and stops at the
                // first non-null value.
                foreach (var name in new[] { "instance", "Instance" })
                {
                    var f = cards.GetField(name, Any);
                    if (f != null && f.IsStatic) { api = f.GetValue(null); }
                    if (api != null) break;
                    var p = cards.GetProperty(name, Any);
                    if (p != null) { api = p.GetValue(null, null); }
                    if (api != null) break;
                }
                // Only methods whose first parameter is a Player are considered. Among
                // AddCardToPlayer and RemoveAllCardsFromPlayer overloads, Better keeps the one
                // with the fewest parameters.
                foreach (var m in cards.GetMethods(Any))
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || ps[0].ParameterType != typeof(Player)) continue;
                    if (m.Name == "RemoveAllCardsFromPlayer" && Better(removeAll, m, 1)) removeAll = m;
                    else if (m.Name == "AddCardToPlayer" && ps.Length >= 2 && ps[1].ParameterType == typeof(CardInfo) && Better(addCard, m, 2)) addCard = m;
                    else if (m.Name == "PlayerIsAllowedCard" && ps.Length == 2 && ps[1].ParameterType == typeof(CardInfo)) isAllowed = m;
                }
                // Ready needs both the remove and add methods, plus either an instance to call
                // them on or a static remove method.
                apiReady = (api != null || (removeAll != null && removeAll.IsStatic)) && removeAll != null && addCard != null;
            }
            catch (Exception exc) { Guard.Report("reroll api", exc); }
            return apiReady;
        }

        /// <summary>
        /// Prefers the overload with fewer parameters. With a 2-parameter and a 5-parameter
        /// AddCardToPlayer, the 2-parameter one wins whatever order they are seen in.
        /// </summary>
        private static bool Better(MethodInfo current, MethodInfo candidate, int given)
        {
            return current == null || candidate.GetParameters().Length < current.GetParameters().Length;
        }

        /// <summary>
        /// Pads the call to the method's full signature so any chosen overload can be invoked with
        /// just the leading arguments.
        /// </summary>
        private static object Invoke(MethodInfo m, params object[] given)
        {
            var ps = m.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                // Unsupplied parameters take their declared default. Failing that, they take
                // default(T) for value types (an int becomes 0) or null otherwise.
                if (i < given.Length) args[i] = given[i];
                else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
                else args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            }
            // Static methods get a null target; instance methods are called on the cached api
            // object.
            return m.Invoke(m.IsStatic ? null : api, args);
        }

        // Every card currently in the game's pool
        public static List<CardInfo> ActivePool()
        {
            // Prefers UnboundLib's CardManager.activeCards, read as a property or a field, and
            // falls back to CardChoice.cards when that yields nothing.
            var pool = new List<CardInfo>();
            System.Collections.IEnumerable raw = null;
            try
            {
                var cardManager = typeof(Unbound).Assembly.GetType("UnboundLib.Utils.CardManager", false);
                if (cardManager != null)
                {
                    var p = cardManager.GetProperty("activeCards", Any);
                    if (p != null) raw = p.GetValue(null, null) as System.Collections.IEnumerable;
                    else { var f = cardManager.GetField("activeCards", Any); if (f != null) raw = f.GetValue(null) as System.Collections.IEnumerable; }
                }
                if (raw == null)
                {
                    var instanceField = typeof(CardChoice).GetField("instance", Any);
                    var cardsField = typeof(CardChoice).GetField("cards", Any);
                    var choice = instanceField == null ? null : instanceField.GetValue(null);
                    if (choice != null && cardsField != null) raw = cardsField.GetValue(choice) as System.Collections.IEnumerable;
                }
            }
            catch (Exception exc) { Guard.Report("card pool", exc); }
            // Reflection failures are reported above and end up here as an empty pool, which
            // RunJob treats as "nothing changed".
            if (raw == null) return pool;
            foreach (var o in raw)
            {
                var info = o as CardInfo;
                // Only CardInfo entries are kept, and duplicates are dropped so a card is not
                // weighted twice in Pick.
                if (info != null && !pool.Contains(info)) pool.Add(info);
            }
            pool.Sort(delegate(CardInfo a, CardInfo b) { return string.CompareOrdinal(GameApi.CardName(a), GameApi.CardName(b)); }); // order must be the same for every client
            return pool;
        }

        /// <summary>
        /// These three cards are never replaced by a reroll, never chosen as a replacement and
        /// never stolen.
        /// </summary>
        private static bool IsProtected(CardInfo c)
        {
            return GameApi.CardName(c) == "Tableflip" || GameApi.CardName(c) == "D100" || GameApi.CardName(c) == "Pirate";
        }

        // Mild, Wild, Mayhem
        internal static int Band(CardInfo.Rarity r)
        {
            // Maps vanilla and RarityLib rarities onto three bands, 0 to 2, with the named custom
            // rarity sharing a band with its vanilla counterpart.
            if (r == CardInfo.Rarity.Common || r == RarityUtils.GetRarity("Mild")) return 0;
            if (r == CardInfo.Rarity.Uncommon || r == RarityUtils.GetRarity("Wild")) return 1;
            if (r == CardInfo.Rarity.Rare || r == RarityUtils.GetRarity("Mayhem")) return 2;
            // Any other rarity gives -1. Pick never offers such a card, and in same-band mode a
            // card of such a rarity only matches others that are also -1.
            return -1;
        }

        // How common each rarity really is, from the RarityLib table
        public static float RarityWeight(CardInfo.Rarity r)
        {
            // Uses RarityLib's relativeRarity when it is positive. A lookup that throws or gives
            // zero falls through to the fixed table.
            try
            {
                var data = RarityUtils.GetRarityData(r);
                if (data.relativeRarity > 0f) return data.relativeRarity;
            }
            catch { }
            // Fixed table: Common 1, Uncommon 0.4, anything else 0.1, so a common card is ten
            // times as likely as a rare one.
            switch (r) { case CardInfo.Rarity.Uncommon: return 0.4f; case CardInfo.Rarity.Common: return 1f; default: return 0.1f; }
        }

        /// <summary>
        /// With no PlayerIsAllowedCard found, or if the call throws, every card counts as allowed.
        /// </summary>
        private static bool Allowed(Player p, CardInfo c)
        {
            if (isAllowed == null) return true;
            try { return (bool)Invoke(isAllowed, p, c); } catch { return true; }
        }

        /// <summary>
        /// Returns null when no candidate survives the filters. The caller then keeps the old card.
        /// </summary>
        private static CardInfo Pick(Player p, CardInfo old, List<CardInfo> pool, List<CardInfo> hand, List<CardInfo> final, bool sameRarity, System.Random rng)
        {
            var candidates = new List<CardInfo>();
            var weights = new List<float>();
            float total = 0f;
            for (int i = 0; i < pool.Count; i++)
            {
                var c = pool[i];
                if (c == old) continue;
                if (IsProtected(c)) continue;
                // In same-band mode the candidate must match the old card's band. Otherwise any
                // card in a known band qualifies.
                if (sameRarity ? Band(c.rarity) != Band(old.rarity) : Band(c.rarity) < 0) continue;
                // Single-copy cards are skipped if they are already in the rebuilt part of the
                // hand or anywhere in the original hand, so a reroll cannot create a duplicate.
                if (!c.allowMultiple && (final.Contains(c) || hand.Contains(c))) continue;
                if (!Allowed(p, c)) continue;
                // Within the same band every card counts alike; across bands the weight is the rarity table.
                float w = sameRarity ? 1f : RarityWeight(c.rarity);
                candidates.Add(c);
                weights.Add(w);
                total += w;
            }
            if (candidates.Count == 0) return null;
            // Weighted pick by subtraction. With weights 1, 0.4 and 0.1 (total 1.5) and NextDouble
            // 0.8, roll is 1.2: after the first card it is 0.2, after the second it is -0.2, so
            // the second card is picked.
            float roll = (float)rng.NextDouble() * total;
            for (int i = 0; i < candidates.Count; i++)
            {
                roll -= weights[i];
                if (roll <= 0f) return candidates[i];
            }
            // Reached only if rounding leaves roll slightly above zero after the last weight.
            return candidates[candidates.Count - 1];
        }

        /// <summary>
        /// Uses one RNG per player and walks the hand in order, so each pick sees the replacements
        /// already chosen in plan.Final.
        /// </summary>
        private static Plan BuildPlan(Player p, List<CardInfo> pool, bool sameRarity, int seed)
        {
            var plan = new Plan { Player = p };
            var data = p.GetComponent<CharacterData>();
            if (data == null || data.currentCards == null) return plan;
            var hand = new List<CardInfo>();
            // Null entries are dropped, so Old and Final hold only real cards.
            foreach (var c in data.currentCards) if (c != null) hand.Add(c);
            var rng = Rand.Make(seed);
            foreach (var c in hand)
            {
                plan.Old.Add(c);
                // Protected cards stay in their slot unchanged and do not mark the plan as
                // changed.
                if (IsProtected(c)) { plan.Final.Add(c); continue; }
                var replacement = Pick(p, c, pool, hand, plan.Final, sameRarity, rng);
                if (replacement == null) { plan.Final.Add(c); continue; }
                plan.Final.Add(replacement);
                plan.Changed = true;
            }
            return plan;
        }

        /// <summary>
        /// Errors from the whole job are caught and logged. For a failed reflected call the inner
        /// exception's message is shown, since MethodInfo.Invoke wraps it.
        /// </summary>
        private static void RunJob(Job job)
        {
            try
            {
                if (job.Who == null) return;
                if (!ResolveApi())
                {
                    Plugin.Log.LogWarning("Reroll: the ModdingUtils card functions were not found, no cards were changed");
                    Fx.Pop(job.Who.transform.position + Vector3.up * 1.8f, "reroll not available", new Color(0.7f, 0.7f, 0.75f));
                    return;
                }
                var pool = ActivePool();
                if (pool.Count == 0)
                {
                    Plugin.Log.LogWarning("Reroll: no card pool found, no cards were changed");
                    return;
                }
                if (job.Kind == RerollKind.TakeAll) { RunTakeAll(job, pool); return; }
                // The Pirate seed uses a fixed 93 where the other kinds add the kind's value times
                // 31.
                if (job.Kind == RerollKind.Pirate) { RunPirate(job.Who, MayhemEffect.Fight * 7919 + 104729 + 93 + GameApi.ViewId(job.Who.GetComponent<CharacterData>()) * 13); return; }

                // Tableflip rerolls every player within the same band and with equal odds. Other
                // kinds reroll only the caster across bands, weighted by rarity.
                bool global = job.Kind == RerollKind.Tableflip;
                // If Fight is 2, the kind converts to 1 and the view id is 5, the seed is 15838 +
                // 104729 + 31 + 65 = 120663.
                int seed = MayhemEffect.Fight * 7919 + 104729 + (int)job.Kind * 31 + GameApi.ViewId(job.Who.GetComponent<CharacterData>()) * 13;
                var targets = new List<Player>();
                if (global)
                {
                    foreach (var p in GameApi.Players()) if (p != null && p.GetComponent<CharacterData>() != null) targets.Add(p);
                    // Targets are ordered by view id so players are processed, and their seeds
                    // derived, in a fixed order.
                    targets.Sort(delegate(Player a, Player b) { return GameApi.ViewId(a.GetComponent<CharacterData>()).CompareTo(GameApi.ViewId(b.GetComponent<CharacterData>())); });
                }
                else targets.Add(job.Who);
                var pos = job.Who.transform.position;
                // The number shown on the die comes from a separate RNG seeded with the seed XOR a
                // constant, in the range 1 to 100. It is for display only.
                if (global) PlayTableflip(pos); else PlayDice(pos, Rand.Make(seed ^ 0x5BD1E995).Next(1, 101));

                int changed = 0;
                foreach (var p in targets)
                {
                    // Each target gets its own seed offset by view id times 977, so two players
                    // with identical hands can still roll differently.
                    var plan = BuildPlan(p, pool, global, seed + GameApi.ViewId(p.GetComponent<CharacterData>()) * 977);
                    if (!plan.Changed) continue;
                    Apply(plan);
                    changed++;
                }
                Plugin.Log.LogInfo("Reroll " + job.Kind + " done, " + changed + " hand(s) changed");
            }
            catch (Exception exc)
            {
                Plugin.Log.LogWarning("Reroll failed: " + exc.GetType().Name + " - " + (exc.InnerException != null ? exc.InnerException.Message : exc.Message));
            }
        }

        /// <summary>
        /// Starts from the current hand and appends the offered cards by name, rebuilding the hand
        /// only when at least one was added.
        /// </summary>
        private static void RunTakeAll(Job job, List<CardInfo> pool)
        {
            var data = job.Who.GetComponent<CharacterData>();
            if (data == null || data.currentCards == null || job.Names == null) return;
            var plan = new Plan { Player = job.Who, Changed = true };
            foreach (var c in data.currentCards) if (c != null) { plan.Old.Add(c); plan.Final.Add(c); }

            int taken = 0;
            foreach (var name in job.Names)
            {
                CardInfo card = null;
                // Names are resolved against the pool by first match, so two pool cards with the
                // same name always resolve to the first one in sorted order.
                foreach (var c in pool) if (c != null && GameApi.CardName(c) == name) { card = c; break; }
                // Names missing from the pool are ignored, as is the "Just take everything" card
                // itself.
                if (card == null || GameApi.CardName(card) == "Just take everything") continue;
                // A name listed twice adds two copies only for allowMultiple cards. Single-copy
                // cards already held are skipped and not counted.
                if (card.allowMultiple || !plan.Final.Contains(card)) { plan.Final.Add(card); taken++; }
            }
            if (taken == 0) return;
            ApplyHand(plan, "TOOK EVERYTHING x" + taken);
            Sfx.Cue("take_everything", job.Who.transform.position, 0.7f);
            Plugin.Log.LogInfo("Took " + taken + " cards");
        }

        // Steals one card from an enemy and puts it on the Pirate
        private static void RunPirate(Player pirate, int seed)
        {
            var pc = pirate.GetComponent<CharacterData>();
            if (pc == null || pc.currentCards == null) return;

            // Enemies are sorted by view id so the list of candidate cards is built in a fixed
            // order before the seeded pick.
            var enemies = new List<Player>();
            foreach (var p in GameApi.Players())
                if (GameApi.IsEnemy(pirate, p) && p.GetComponent<CharacterData>() != null && p.GetComponent<CharacterData>().currentCards != null) enemies.Add(p);
            enemies.Sort(delegate(Player a, Player b) { return GameApi.ViewId(a.GetComponent<CharacterData>()).CompareTo(GameApi.ViewId(b.GetComponent<CharacterData>())); });

            var rng = Rand.Make(seed);
            var pirateCards = new List<CardInfo>();
            foreach (var c in pc.currentCards) if (c != null) pirateCards.Add(c);

            // Everything the Pirate could take: any card from any enemy, except protected ones and ones the Pirate already has
            var offered = new List<KeyValuePair<Player, CardInfo>>();
            // Candidates are every enemy's non-null cards, minus protected ones, single-copy cards
            // the Pirate already holds and cards the Pirate is not allowed.
            foreach (var who in enemies)
            {
                foreach (var c in who.GetComponent<CharacterData>().currentCards)
                {
                    if (c == null || IsProtected(c)) continue;
                    if (!c.allowMultiple && pirateCards.Contains(c)) continue;
                    if (!Allowed(pirate, c)) continue;
                    offered.Add(new KeyValuePair<Player, CardInfo>(who, c));
                }
            }
            if (offered.Count == 0)
            {
                Fx.Pop(pirate.transform.position + Vector3.up * 1.8f, "nothing to steal", new Color(0.8f, 0.8f, 0.85f));
                return;
            }
            // One random card out of all of them, so the Pirate doesn't always hit the same player
            var pick = offered[rng.Next(offered.Count)];
            var victim = pick.Key;
            var card = pick.Value;

            // What the victim keeps: everything except the one stolen card
            var taken = new Plan { Player = victim, Changed = true };
            bool removed = false;
            foreach (var c in victim.GetComponent<CharacterData>().currentCards)
            {
                if (c == null) continue;
                taken.Old.Add(c);
                // Only the first matching copy is removed, so a victim holding two copies keeps
                // one.
                if (!removed && c == card) { removed = true; continue; }
                taken.Final.Add(c);
            }

            // What the Pirate ends with: everything it had, plus the stolen card
            var keep = new Plan { Player = pirate, Changed = true };
            foreach (var c in pirateCards) { keep.Old.Add(c); keep.Final.Add(c); }
            keep.Final.Add(card);

            PlayPirate(pirate.transform.position, victim.transform.position, GameApi.CardName(card));
            // The victim's hand is rebuilt before the Pirate's, and only the Pirate gets a
            // floating label.
            ApplyHand(taken, null);
            ApplyHand(keep, "ARRR! " + GameApi.CardName(card));
            Plugin.Log.LogInfo("Pirate stole " + GameApi.CardName(card));
        }

        private static void PlayPirate(Vector3 from, Vector3 victim, string card)
        {
            Fx.Pop(victim + Vector3.up * 1.8f, "STOLEN!", new Color(1f, 0.4f, 0.3f));
            Vfx.Burst(victim, Kind.Coin, new Color(1f, 0.85f, 0.3f), 8, 7f, 0.9f, 0.8f, 6f);
            Vfx.Beam(victim, from, new Color(1f, 0.85f, 0.3f, 0.8f), 0.5f, 0.4f);
            Sfx.Cue("pirate_steal", from, 0.6f);
        }

        /// <summary>
        /// Clears the player's own effect objects, removes every card and re-adds Final in order.
        /// Any label is then shown above the player.
        /// </summary>
        private static void ApplyHand(Plan plan, string label)
        {
            MayhemEffect.DestroyFor(plan.Player);
            Invoke(removeAll, plan.Player);
            for (int i = 0; i < plan.Final.Count; i++) Invoke(addCard, plan.Player, plan.Final[i]);
            if (label != null) Fx.Pop(plan.Player.transform.position + Vector3.up * 1.6f, label, new Color(1f, 0.85f, 0.35f));
        }

        /// <summary>
        /// Same rebuild as ApplyHand, after logging each slot whose card changed, for example
        /// "Shotgun -&gt; Bounce;". It relies on Old and Final being index-aligned.
        /// </summary>
        private static void Apply(Plan plan)
        {
            var sb = new StringBuilder();
            // Slots kept unchanged, including protected cards and failed picks, are left out of
            // the log.
            for (int i = 0; i < plan.Old.Count; i++)
            {
                if (plan.Old[i] != plan.Final[i]) sb.Append(GameApi.CardName(plan.Old[i])).Append(" -> ").Append(GameApi.CardName(plan.Final[i])).Append("; ");
            }
            Plugin.Log.LogInfo("Reroll hand of " + plan.Player.name + ": " + sb);
            // Our own card objects attach to whatever they are handed: take ours off first, then rebuild the hand.
            MayhemEffect.DestroyFor(plan.Player);
            Invoke(removeAll, plan.Player);
            for (int i = 0; i < plan.Final.Count; i++) Invoke(addCard, plan.Player, plan.Final[i]);
            Fx.Pop(plan.Player.transform.position + Vector3.up * 1.6f, "REROLLED", new Color(1f, 0.85f, 0.35f));
        }

        private static void PlayTableflip(Vector3 pos)
        {
            Fx.Pop(pos + Vector3.up * 2.4f, "TABLEFLIP!", new Color(1f, 0.45f, 0.3f));
            Vfx.Burst(pos, Kind.Panel, new Color(1f, 0.95f, 0.85f), 14, 12f, 1.2f, 1.1f, 9f);
            Vfx.Burst(pos, Kind.Puff, new Color(0.85f, 0.8f, 0.75f, 0.8f), 8, 6f, 0.8f, 1.8f, 0f);
            Vfx.Ring(pos, new Color(1f, 0.55f, 0.3f, 0.9f), 6f, 0.5f);
            ShakeFx.Kick(0.35f, 0.4f);
            Sfx.Cue("tableflip", pos, 0.7f);
        }

        /// <summary>
        /// The number comes from RunJob's display RNG and does not influence which cards are
        /// picked.
        /// </summary>
        private static void PlayDice(Vector3 pos, int number)
        {
            Fx.Pop(pos + Vector3.up * 2.4f, "D100: " + number, new Color(0.8f, 0.6f, 1f));
            Vfx.Burst(pos, Kind.Die, Color.white, 8, 9f, 1f, 1.1f, 7f);
            Vfx.Ring(pos, new Color(0.7f, 0.5f, 1f, 0.9f), 5f, 0.45f);
            Sfx.Cue("d100", pos, 0.7f);
        }
    }
}
