// Stand-in for ModdingUtils' card helpers (ModdingUtils.Utils.Cards), which the plugin finds by reflection.
using System.Collections.Generic;

namespace ModdingUtils.Utils
{
    public class Cards
    {
        public static Cards instance = new Cards();

        // Empties the player's hand. The real library also takes the cards' stats back off the player;
        // this one leaves the stats as they are.
        public void RemoveAllCardsFromPlayer(Player player, bool clearBar = true)
        {
            var data = player != null ? player.GetComponent<CharacterData>() : null;
            if (data != null) data.currentCards.Clear();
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
