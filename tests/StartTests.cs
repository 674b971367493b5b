using System.Linq;
using MildMayhem;
using MildMayhem.Cards;
using MildMayhem.Effects;
using RarityLib.Utils;
using UnboundLib;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SeededRollsAgreeForTheSameSeedAndSpreadOverTheRange()
    {
        Assert.Equal(Rand.Unit(1001), Rand.Unit(1001));
        Assert.Equal(Rand.Make(7).Next(), Rand.Make(7).Next());
        var units = Enumerable.Range(0, 1000).Select(Rand.Unit).ToArray();
        Assert.All(units, u => Assert.InRange(u, 0f, 0.99999994f));
        Assert.InRange(units.Average(), 0.45f, 0.55f);
    }

    [Fact]
    public void AwakeAndStartRegisterRaritiesCardsCreditsMenuAndHooks()
    {
        var cards = Match.Cards.Where(c => c.GetComponent<MayhemCard>() != null).ToList();
        Assert.Equal(Plugin.CardCount, cards.Count);
        Assert.Equal(Plugin.CardCount, cards.Select(c => c.cardName).Distinct().Count());
        var tiers = new[] { "Mild", "Wild", "Mayhem" }.Select(RarityUtils.GetRarity).ToList();
        Assert.Equal(3, tiers.Distinct().Count());
        Assert.All(cards, c => Assert.Contains(c.rarity, tiers));
        Assert.Contains(Unbound.Credits, c => c.Item1 == "Mild Mayhem");
        Assert.NotNull(Unbound.BuildMenu("Mild Mayhem"));
    }

    [Fact]
    public void EveryHookRunsWithoutErrorOnAGame()
    {
        // The plugin logs only the first three battle starts and ends of a process, so the hooks are
        // seen through the battle count and state, whatever tests ran before.
        int fights = MayhemEffect.Fight;
        Game.Round(new[] { new[] { Card("Coin Flip") }, new[] { Card("Brimstone") } }, 3f);
        Assert.Equal(fights + 1, MayhemEffect.Fight);
        Assert.False(MayhemEffect.BattleActive);
        Assert.False(Logged("[Error"));
    }
}
