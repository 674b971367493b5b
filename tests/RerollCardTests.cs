/*
 * Plays the cards that change hands, Tableflip, D100, Pirate and Just take everything, through
 * picks and round hooks. It checks the resulting hands by card name and the log lines the reroll
 * code writes. It also checks the rules they share: a protected card is kept, each kind runs once
 * per player per game, and nothing changes when ModdingUtils' card functions are missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MildMayhem.Effects;
using UnityEngine;
using Xunit;

public class RerollCardTests : GameTest
{
    /// <summary>One round as the example plays it: each player's picks, PickEnd, RoundStart, BattleStart, no battle frames.</summary>
    private void Round(string[] p0, params string[] p1) =>
        Game.Round(new IList<CardInfo>[] { p0.Select(Card).ToList(), p1.Select(Card).ToList() }, 0f);

    /// <summary>
    /// Card names in hand order, so the first entry is the card picked first.
    /// </summary>
    private static string[] Hand(Player p) => p.data.currentCards.Select(c => c.cardName).ToArray();

    [Fact]
    public void TableflipRerollsEveryPlayersCardsWithinTheirBandAndRebuildsTheirEffects()
    {
        Round(new[] { "Tableflip", "Coin Flip" }, "Brimstone", "Sneezing Fit");
        var before = new[] { Card("Tableflip"), Card("Coin Flip"), Card("Brimstone"), Card("Sneezing Fit") };
        var after = P0.data.currentCards.Concat(P1.data.currentCards).ToArray();
        Assert.Equal(4, after.Length);
        // Tableflip stays itself; every other card, on both sides, becomes a new card of the same
        // rarity.
        Assert.Same(before[0], after[0]);
        for (int i = 1; i < 4; i++)
        {
            Assert.NotSame(before[i], after[i]);
            Assert.Equal(before[i].rarity, after[i].rarity);
        }
        // The effects of the replaced cards are removed from the players.
        Assert.Null(P0.GetComponent<CoinFlipEffect>());
        Assert.Null(P1.GetComponent<SneezeEffect>());
        Assert.True(Logged("Reroll Tableflip done, 2 hand(s) changed"));
    }

    [Theory]
    [InlineData("PickEnd")]
    [InlineData("BattleStart")] // still pending when the pick end hook did not run
    public void D100RerollsOnlyThePickersOtherCards(string hook)
    {
        // PickStart opens the pick before the cards are taken, as in a real round.
        Match.Hook("PickStart");
        foreach (var c in new[] { "D100", "Coin Flip", "Sneezing Fit" }) Match.Pick(P0, Card(c));
        Match.Pick(P1, Card("Brimstone"));
        // Either hook runs the pending reroll.
        Match.Hook(hook);
        var hand = Hand(P0);
        Assert.Equal(3, hand.Length);
        Assert.Equal("D100", hand[0]);
        Assert.DoesNotContain("Coin Flip", hand);
        Assert.DoesNotContain("Sneezing Fit", hand);
        // The other player's hand is not touched.
        Assert.Equal(new[] { "Brimstone" }, Hand(P1));
        Assert.True(Logged("Reroll D100 done, 1 hand(s) changed"));
    }

    [Fact]
    public void PirateMovesOneEnemyCardToThePicker()
    {
        Round(new[] { "Pirate" }, "Brimstone", "Sneezing Fit");
        var p0 = Hand(P0);
        Assert.Equal(2, p0.Length);
        Assert.Equal("Pirate", p0[0]);
        Assert.Single(Hand(P1));
        // The stolen card is one of P1's two; together the two hands still hold exactly the
        // original pair.
        Assert.Equal(new[] { "Brimstone", "Sneezing Fit" }, Hand(P1).Append(p0[1]).OrderBy(n => n));
        Assert.True(Logged("Pirate stole " + p0[1]));
    }

    [Fact]
    public void TakeEverythingGivesThePickerEveryOtherCardOnOffer()
    {
        Round(new[] { "Just take everything" }, "Brimstone");
        var hand = Hand(P0);
        Assert.Equal("Just take everything", hand[0]);
        Assert.Equal(5, hand.Length); // five on offer, the card itself among them
        Assert.Equal(5, hand.Distinct().Count());
        Assert.Equal(new[] { "Brimstone" }, Hand(P1));
        // Four cards are taken because the fifth on offer is the picked card itself, and the offer
        // is emptied afterwards.
        Assert.True(Logged("Take everything queued: 5 cards on offer"));
        Assert.True(Logged("Took 4 cards"));
        Assert.Empty(CardChoice.instance.spawnedCards);
    }

    [Fact]
    public void ProtectedCardsAreNeitherStolenNorRerolled()
    {
        // P1 holds D100, which is protected: Pirate steals nothing and Tableflip leaves it as it
        // is.
        Round(new string[0], "D100");
        Round(new[] { "Pirate", "Tableflip" });
        Assert.Equal(new[] { "Pirate", "Tableflip" }, Hand(P0));
        Assert.Equal(new[] { "D100" }, Hand(P1));
        Assert.False(Logged("Pirate stole"));
        Assert.True(Logged("Reroll Tableflip done, 0 hand(s) changed"));
    }

    [Fact]
    public void EachKindRunsOncePerPlayerPerGame()
    {
        Round(new[] { "D100", "Coin Flip" });
        // The second D100 queues nothing, so Sneezing Fit keeps its place in the hand.
        Round(new[] { "D100", "Sneezing Fit" });
        Assert.Contains("Sneezing Fit", Hand(P0));
        lock (Log) { Assert.Single(Log, l => l.Contains("Reroll queued: D100")); }

        var next = new Match(); // GameStart clears the used kinds
        Match.Hook("PickStart");
        Match.Pick(next.Players[0], Card("D100"));
        // In the new game D100 queues again.
        lock (Log) { Assert.Equal(2, Log.Count(l => l.Contains("Reroll queued: D100"))); }
    }

    [Fact]
    public void WithoutModdingUtilsNoCardChangesAndAWarningIsLogged()
    {
        // The plugin keeps a found API, so the look-up is made to run again with the library's instance absent.
        var ready = typeof(CardRerolls).GetField("apiReady", BindingFlags.NonPublic | BindingFlags.Static);
        // The library instance is restored in finally; resetting apiReady forces the look-up to
        // run against the null instance.
        var saved = ModdingUtils.Utils.Cards.instance;
        ModdingUtils.Utils.Cards.instance = null;
        ready.SetValue(null, false);
        try
        {
            Round(new[] { "D100", "Coin Flip" }, "Brimstone");
            Assert.Equal(new[] { "D100", "Coin Flip" }, Hand(P0));
            // The picker's hand stays as picked, and the warning says so.
            Assert.True(Logged("[Warning:Mild Mayhem] Reroll: the ModdingUtils card functions were not found, no cards were changed"));
        }
        finally
        {
            ModdingUtils.Utils.Cards.instance = saved;
        }
    }
}
