// Stand-in for ModdingUtils' card helpers (ModdingUtils.Utils.Cards), which the plugin finds by reflection.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ModdingUtils.Utils
{
    public class Cards
    {
        public static Cards instance = new Cards();

        // Empties the player's hand and takes the cards' stats back off: the public number fields of the
        // gun, ammo, block and stat modifiers, and the max health, return to those of a new player.
        public void RemoveAllCardsFromPlayer(Player player, bool clearBar = true)
        {
            var data = player != null ? player.GetComponent<CharacterData>() : null;
            if (data == null) return;
            data.currentCards.Clear();
            var fresh = new GameObject("fresh stats");
            Reset(fresh.AddComponent<Gun>(), player.GetComponentInChildren<Gun>());
            Reset(fresh.AddComponent<GunAmmo>(), player.GetComponentInChildren<GunAmmo>());
            Reset(fresh.AddComponent<Block>(), player.GetComponentInChildren<Block>(true));
            Reset(fresh.AddComponent<CharacterStatModifiers>(), data.stats);
            float max = fresh.AddComponent<CharacterData>().maxHealth;
            data.health = data.health * max / data.maxHealth;
            data.maxHealth = max;
            Object.DestroyImmediate(fresh);
        }

        private static void Reset(Component from, Component to)
        {
            foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType == typeof(float) || f.FieldType == typeof(int)) f.SetValue(to, f.GetValue(from));
            }
        }

        // Gives the card as a pick does: its ApplyCardStats.Pick(player).
        public void AddCardToPlayer(Player player, CardInfo card, bool reassign = false, string twoLetterCode = "", float forceDisplay = 0f, float forceDisplayDelay = 0f)
        {
            if (player == null || card == null) return;
            var apply = card.GetComponent<ApplyCardStats>();
            if (apply != null) apply.Pick(player);
        }

        // False only for a card that does not allow multiples and that the player already holds.
        public bool PlayerIsAllowedCard(Player player, CardInfo card)
        {
            if (player == null || card == null || card.allowMultiple) return true;
            var data = player.GetComponent<CharacterData>();
            List<CardInfo> held = data != null ? data.currentCards : null;
            return held == null || !held.Contains(card);
        }
    }
}
