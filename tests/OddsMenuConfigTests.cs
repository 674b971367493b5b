/*
 * Checks how the mod weighs cards in the draw pool, and how its options reach the config file. It
 * covers freshness and the offer counts taken at GameStart and PickStart, the options menu
 * toggles, a fresh plugin Awake reading the file, and the API audit log lines. The tests share
 * static state: the Plugin flags, the config file on disk, UnboundLib's active card list and the
 * CardChoice offer. Each test that changes one of these puts it back in a finally block so the
 * next test starts from the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MildMayhem;
using MildMayhem.Cards;
using MildMayhem.Visuals;
using RarityLib.Utils;
using UnboundLib;
using UnityEngine;
using Xunit;
using MenuToggle = UnboundLib.Utils.UI.Toggle;

public class OddsMenuConfigTests : GameTest
{
    /// <summary>
    /// The plugin's own config file in the test config folder; the tests read it back to prove a
    /// change was written, and SetInFile edits it by hand.
    /// </summary>
    private static readonly string Cfg = Path.Combine(ConfigDir, Plugin.Guid + ".cfg");

    /// <summary>
    /// The modifier RarityUtils currently holds for the card, which is the value the hooks
    /// overwrite.
    /// </summary>
    private static float Mod(CardInfo c) => RarityUtils.GetCardRarityModifier(c);

    /// <summary>
    /// The card's own tier weight before freshness or offer counts are applied, used to build the
    /// expected values.
    /// </summary>
    private static float Base(CardInfo c) => c.GetComponent<MayhemCard>().OddsMultiplier;

    /// <summary>A card of another mod in the pool, with the weight that mod gave it.</summary>
    private static CardInfo StockCard(string name, CardInfo.Rarity rarity, float modifier)
    {
        // Added to the active card list so the GameStart hook treats it as part of the pool;
        // DropCards must undo both the listing and the object.
        var info = new GameObject(name).AddComponent<CardInfo>();
        info.cardName = name;
        info.rarity = rarity;
        RarityUtils.SetCardRarityModifier(info, modifier);
        UnboundLib.Utils.CardManager.activeCards.Add(info);
        return info;
    }

    private static void DropCards(params CardInfo[] cards)
    {
        // Removed from the list before it is destroyed, so no later hook walks a destroyed card.
        foreach (var c in cards) { UnboundLib.Utils.CardManager.activeCards.Remove(c); UnityEngine.Object.DestroyImmediate(c.gameObject); }
    }

    /// <summary>A new plugin object as the loader makes it: Awake reads the config; destroyed before its Start.</summary>
    private static void NextAwake() => UnityEngine.Object.DestroyImmediate(new GameObject("BepInEx_Manager").AddComponent<Plugin>().gameObject);

    /// <summary>
    /// The multiline regex replaces the whole "key = value" line in place; the key goes into the
    /// pattern unescaped, and a key with no line leaves the file unchanged.
    /// </summary>
    private static void SetInFile(string key, string value) => File.WriteAllText(Cfg, Regex.Replace(File.ReadAllText(Cfg), "(?m)^" + key + " = .*$", key + " = " + value));

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GameStartWeighsOwnCardsByTierAndEqualizesOtherCardsWhenOn(bool equalize)
    {
        // EqualizeAll is static, so it is restored in finally for the other tests.
        bool saved = Plugin.EqualizeAll;
        var stock = StockCard("Stock Uncommon", CardInfo.Rarity.Uncommon, 1f);
        var weighted = StockCard("Stock Weighted", CardInfo.Rarity.Common, 2f);
        try
        {
            Plugin.EqualizeAll = equalize;
            Match.Hook("GameStart");
            // Never offered: freshness 1.25 on top of the base weight.
            Assert.Equal(1.25f, Mod(Card("Coin Flip")), 3);
            // 0.93 x 1.25 = 1.1625: the tier weight times the freshness of a card never offered.
            Assert.Equal(0.93f * 1.25f, Mod(Card("Rubber Duck Rampage")), 3);
            Assert.Equal(0.85f * 1.25f, Mod(Card("Smash Bros")), 3);
            Assert.Equal(0.7f * 1.25f, Mod(Card("Just take everything")), 3);
            Assert.Equal(0.75f * 1.25f, Mod(Card("Only Claude knows what's happening")), 3);
            // Equalized: an Uncommon card draws like a Common one (0.4 x 2.5 = 1), times freshness.
            Assert.Equal(equalize ? 1.25f : 0.4f, RarityUtils.DrawWeight(stock), 3);
            // A card another mod weighted itself is left alone.
            Assert.Equal(2f, Mod(weighted));

            // Offered, then a new game: the card this code equalized is weighed afresh.
            CardChoice.instance.spawnedCards.Add(stock.gameObject);
            // One half second of frames lets Update count the offer of the stock card before the
            // pick starts.
            Run(0.5f);
            Match.Hook("PickStart");
            // One counted offer divides by 1 + 0.9 x 1 = 1.9, so the equalized weight of 1 drops
            // to about 0.526; unequalized, the card keeps 0.4.
            Assert.Equal(equalize ? 1f / 1.9f : 0.4f, RarityUtils.DrawWeight(stock), 3);
            Match.Hook("GameStart");
            // GameStart clears the counts, so the card is fresh again at 1.25.
            Assert.Equal(equalize ? 1.25f : 0.4f, RarityUtils.DrawWeight(stock), 3);
        }
        finally { CardChoice.instance.Clear(); DropCards(stock, weighted); Plugin.EqualizeAll = saved; }
    }

    [Fact]
    public void OffersCountedByUpdateLowerTheOfferedCardsOddsAtTheNextPick()
    {
        var choice = CardChoice.instance;
        try
        {
            // A fixed seed gives the same five cards on every run.
            choice.Offer(5, new System.Random(7));
            var first = choice.spawnedCards.Select(g => g.GetComponent<CardInfo>()).ToList();
            // The GameObjects are copied so the same offer can be put back after the screen is
            // emptied.
            var kept = choice.spawnedCards.ToList();
            Run(0.5f);
            // The same offer shown again after an empty screen counts once.
            choice.Clear();
            Run(0.5f);
            choice.spawnedCards.AddRange(kept);
            Run(0.5f);
            Match.Hook("PickStart");
            // Each card shown once, even across the empty gap, is divided by 1.9.
            Assert.All(first, c => Assert.Equal(Base(c) / 1.9f, Mod(c), 3));
            // An own card that was never offered keeps only its freshness bonus.
            var never = Match.Cards.First(c => c.GetComponent<MayhemCard>() != null && !first.Contains(c));
            Assert.Equal(Base(never) * 1.25f, Mod(never), 3);

            // A new offer fades the earlier counts by 0.85 before adding its own.
            choice.Clear();
            choice.spawnedCards.Add(first[0].gameObject);
            choice.spawnedCards.Add(never.gameObject);
            Run(0.5f);
            Match.Hook("PickStart");
            // first[0] is offered again: 1 x 0.85 + 1 = 1.85, so the divisor is 1 + 0.9 x 1.85 =
            // 2.665.
            Assert.Equal(Base(first[0]) / (1f + 0.9f * 1.85f), Mod(first[0]), 3);
            // first[1] is not offered again, so only the faded count of 0.85 is left: 1 + 0.765 =
            // 1.765.
            Assert.Equal(Base(first[1]) / (1f + 0.9f * 0.85f), Mod(first[1]), 3);
            // This card's first offer counts 1, so it gets the plain 1.9, and its freshness is
            // gone.
            Assert.Equal(Base(never) / 1.9f, Mod(never), 3);
        }
        finally { choice.Clear(); }
    }

    [Fact]
    public void EachMenuToggleSetsItsFlagAndWritesItsConfigEntry()
    {
        // The menu's three toggles come in this order: effects, bullet looks, sound.
        var menu = Unbound.BuildMenu("Mild Mayhem");
        var toggles = menu.GetComponentsInChildren<MenuToggle>();
        var flags = new Func<bool>[] { () => Plugin.EffectsOn, () => Plugin.SkinsOn, () => Plugin.SoundOn };
        var keys = new[] { "VisualEffects", "CustomBulletLooks", "SoundEffects" };
        Assert.Equal(3, toggles.Length);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(toggles[i].isOn);
            toggles[i].Set(false);
            // Only the toggle just switched is false; the other two flags stay on.
            Assert.Equal(new[] { i != 0, i != 1, i != 2 }, flags.Select(f => f()));
            // The change is written to the file at once, not on quit.
            Assert.Contains(keys[i] + " = false", File.ReadAllText(Cfg));
            toggles[i].Set(true);
            Assert.True(flags[i]());
            Assert.Contains(keys[i] + " = true", File.ReadAllText(Cfg));
        }
        UnityEngine.Object.DestroyImmediate(menu);
    }

    [Fact]
    public void NextAwakeReadsTheMenuChoiceAndPlaysASoundVolumeAboveOneAtOne()
    {
        float volume = Plugin.SoundVolume;
        try
        {
            var menu = Unbound.BuildMenu("Mild Mayhem");
            menu.GetComponentsInChildren<MenuToggle>().First(t => t.text == "Custom bullet looks").Set(false);
            UnityEngine.Object.DestroyImmediate(menu);
            // 1.4 is written straight into the file, above the range the plugin plays at.
            SetInFile("SoundVolume", "1.4");
            // Set true in memory so the check below proves Awake took false from the file.
            Plugin.SkinsOn = true;
            NextAwake();
            Assert.False(Plugin.SkinsOn);
            Assert.True(Plugin.EffectsOn && Plugin.SoundOn);
            // Awake keeps 1 in memory but leaves 1.4 in the file, as the next check shows.
            Assert.Equal(1f, Plugin.SoundVolume);
            Assert.Contains("SoundVolume = 1.4", File.ReadAllText(Cfg));

            var before = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToList();
            // With the volume at 1, a request of 0.9 reaches the new source as exactly 0.9.
            Sfx.Play(Snd.Ding, 0.9f);
            var started = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && !before.Contains(s));
            Assert.Equal(0.9f, Assert.Single(started).volume, 3);
        }
        finally
        {
            SetInFile("CustomBulletLooks", "true");
            // The invariant culture writes a decimal point, so the file keeps its number format on
            // any machine culture.
            SetInFile("SoundVolume", volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            NextAwake();
        }
        // These run after finally, proving the restore and the reread worked.
        Assert.True(Plugin.SkinsOn);
        Assert.Equal(volume, Plugin.SoundVolume);
    }

    [Fact]
    public void ApiAuditFindsEveryHostMemberAndListsTheDumpedTypes()
    {
        ApiAudit.Run();
        // The shared log is read under its lock; at least 18 audit lines must end in ": ok".
        lock (Log) { Assert.True(Log.Count(l => l.Contains("] audit ") && l.EndsWith(": ok")) >= 18); }
        Assert.False(Logged("MISSING"));
        // The audit dumps each listed type's members in the form "members Type: type name".
        Assert.True(Logged("members PlayerVelocity: Vector2 velocity"));
        Assert.True(Logged("members HealthHandler:"));
    }
}
