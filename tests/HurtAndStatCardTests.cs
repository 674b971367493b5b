/*
 * Checks cards that react to the holder being hurt, falling low, dying or a battle starting, and
 * the flat stat cards. Each test equips cards with Fight, then drives the match with frame steps,
 * Run and Match hooks, and reads health, stats and block state. Popped and Bolts find results by
 * scanning active scene objects for cue TextMesh words and Bolt projectiles. The stat theory lays
 * a card's changes over a table of base values, compares each one with the live gun, ammo, stats
 * and block, then checks a shot's damage and that the cue word has gone.
 */
using System.Linq;
using MildMayhem.Effects;
using UnityEngine;
using Xunit;

/// <summary>Cards that act on damage taken, low health, death or battle start, and the stat cards.</summary>
public class HurtAndStatCardTests : GameTest
{
    /// <summary>A frame, the host's own hit on p (no shooter), then a frame.</summary>
    private static void Hurt(Player p, float amount)
    {
        FrameLoop.Step(Match.Frame);
        // The length of the down vector is the damage, so the hit is exactly amount.
        p.data.healthHandler.CallTakeDamage(Vector2.down * amount, p.transform.position);
        FrameLoop.Step(Match.Frame);
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects and destroyed components, so a cue that was
    /// destroyed or hidden counts as gone.
    /// </summary>
    private static bool Popped(string word) => Object.FindObjectsOfType<TextMesh>().Any(t => t.text == word);

    /// <summary>
    /// Counts every live Bolt in the scene from any source, so the counts below assume no other
    /// shots are in flight.
    /// </summary>
    private static int Bolts => Object.FindObjectsOfType<Bolt>().Length;

    [Fact]
    public void PanicButtonBelowThirtyPercentClearsTheBlockAndAddsSpeedForTwoSecondsOncePerRound()
    {
        Fight(P0, "Panic Button");
        Assert.Equal(90f, P0.data.maxHealth, 3);
        Block(P0).TryBlock();
        // 60 damage leaves 30 of 90, a third, which is above thirty percent (27), so the block
        // stays on cooldown.
        Hurt(P0, 60f);
        Assert.True(Block(P0).IsOnCD());
        // 5 more leaves 25, below 27, which clears the cooldown and doubles movement speed.
        Hurt(P0, 5f);
        Assert.False(Block(P0).IsOnCD());
        Assert.Equal(2f, P0.data.stats.movementSpeed, 3);
        // 2.1 s outlasts the two-second boost, so speed is back to 1.
        Run(2.1f);
        Assert.Equal(1f, P0.data.stats.movementSpeed, 3);
        // A second drop below the threshold in the same round does nothing; only after RoundStart
        // does a hit clear the block again.
        Block(P0).TryBlock();
        Hurt(P0, 5f);
        Assert.True(Block(P0).IsOnCD());
        Match.Hook("RoundStart");
        Hurt(P0, 1f);
        Assert.False(Block(P0).IsOnCD());
    }

    [Fact]
    public void PinataPanicBurstsSixteenCandiesWhenHurtThatHitNearbyEnemiesForSixPercentEach()
    {
        Fight(P0, "Pinata Panic");
        Place(P1, -7f);
        Hurt(P0, 10f);
        Assert.Equal(16, Bolts);
        Hurt(P0, 10f);   // inside the 1.5 s cooldown: no second burst
        Assert.Equal(16, Bolts);
        Run(1.5f);
        // P1 started at 100, so each candy takes 6; the loss must be at least one candy and a
        // whole multiple of 6.
        float lost = 100f - P1.data.health;
        Assert.True(lost >= 6f);
        Assert.Equal(0f, lost % 6f, 3);
        Hurt(P0, 10f);
        Assert.Equal(16, Bolts);
    }

    [Fact]
    public void SecondWindHealsThirtyPercentBelowHalfHealthWithAnEightSecondCooldown()
    {
        Fight(P0, "Second Wind");
        Fire(P1);
        Run(0.6f);
        Assert.Equal(75f, P0.data.health, 3);
        Hurt(P0, 30f);
        Run(1f);
        // Hurt drops 75 to 45, under half, but the heal is still on its eight-second cooldown, so
        // health holds at 45 a second later.
        Assert.Equal(45f, P0.data.health, 3);
        Run(7f);
        // Once the cooldown ends the heal lands with no new hit, since P0 is still under half: 45
        // + 30 = 75.
        Assert.Equal(75f, P0.data.health, 3);
    }

    [Fact]
    public void AdrenalineAddsSeventyPercentSpeedForFourSecondsOnAHitExtendedNotStacked()
    {
        Fight(P0, "Adrenaline");
        Hurt(P0, 1f);
        // A 1-point hit leaves speed at 1 while the 10-point hit gives 1.7, so small hits do not
        // trigger the boost.
        Assert.Equal(1f, P0.data.stats.movementSpeed, 3);
        Hurt(P0, 10f);
        Assert.Equal(1.7f, P0.data.stats.movementSpeed, 3);
        Run(3f);
        // This hit at 3 s restarts the four-second window instead of adding another 0.7, so speed
        // is still 1.7 at 6 s and back to 1 by 7.2 s.
        Hurt(P0, 10f);
        Assert.Equal(1.7f, P0.data.stats.movementSpeed, 3);
        Run(3f);
        Assert.Equal(1.7f, P0.data.stats.movementSpeed, 3);
        Run(1.2f);
        Assert.Equal(1f, P0.data.stats.movementSpeed, 3);
    }

    [Fact]
    public void PackedLunchHealsThirtyFivePercentAtEachBattleStart()
    {
        Fight(P0, "Packed Lunch");
        Match.Hook("PointEnd");
        Hurt(P0, 50f);
        Match.Hook("RoundStart");
        Match.Hook("BattleStart");
        // 50 left plus 35 percent of 100 gives 85.
        Assert.Equal(85f, P0.data.health, 3);
    }

    [Fact]
    public void CounterSparkZapsTheNearestEnemyWithinFourteenUnitsForNinePercentOncePerSecond()
    {
        Fight(P0, "Counter Spark");
        Hurt(P0, 10f);
        // P1 starts out of reach, so the first hit zaps nothing.
        Assert.Equal(100f, P1.data.health, 3);
        Place(P1, 2f);
        Hurt(P0, 10f);
        Assert.Equal(91f, P1.data.health, 3);
        Hurt(P0, 10f);
        // The second hit within the same second zaps nothing; after Run(1f) the next one takes P1
        // from 91 to 82.
        Assert.Equal(91f, P1.data.health, 3);
        Run(1f);
        Hurt(P0, 10f);
        Assert.Equal(82f, P1.data.health, 3);
    }

    [Fact]
    public void LastGiftBlastsEnemiesNearTheBodyForFortyPercentOnDeathOncePerRound()
    {
        Fight(P0, "Last Gift");
        // 0.85 units to the right keeps P1 close to the body.
        P1.transform.position = P0.transform.position + new Vector3(0.85f, 0f, 0f);
        Hurt(P0, 200f);
        Assert.True(P0.data.dead);
        Run(0.1f);
        // Forty percent of P1's 100 leaves 60 a tenth of a second after the death.
        Assert.Equal(60f, P1.data.health, 3);
    }

    [Fact]
    public void HurtDeathAndCueEffectsActOnlyInBattleAndWhileAlive()
    {
        Fight(P0, "Adrenaline", "Last Gift", "Anchor");
        P1.transform.position = P0.transform.position + Vector3.right;
        Match.Hook("PointEnd");
        // 1.3 s lets the cue popped by Fight go, as the stat theory shows it gone by then, so the
        // last assert sees only a new cue.
        Run(1.3f);
        Hurt(P0, 10f);
        // After PointEnd the hit gives no speed, the death below gives no blast, and BattleStart
        // for the dead holder shows no Anchor cue.
        Assert.Equal(1f, P0.data.stats.movementSpeed, 3);
        Hurt(P0, 200f);
        Run(0.1f);
        Assert.Equal(100f, P1.data.health, 3);
        Match.Hook("BattleStart");
        Assert.False(Popped("ANCHORED"));
    }

    [Fact]
    public void ExtraCopiesAndThemeCardsScaleTheHeals()
    {
        Fight(P0, "Packed Lunch", "Packed Lunch");
        Fight(P1, "Second Wind", "Thick Skin");
        Match.Hook("PointEnd");
        Hurt(P0, 60f);
        Match.Hook("RoundStart");
        Match.Hook("BattleStart");
        // Two copies heal 56 of 100 instead of 35: the 40 left after the 60-point hit becomes 96.
        Assert.Equal(96f, P0.data.health, 3);
        Hurt(P1, 100f);
        // Thick Skin lifts max health to 165 and Second Wind's heal to 33 percent: 65 left after
        // the 100-point hit plus 0.33 × 165 = 54.45.
        Assert.Equal(65f + 0.33f * 165f, P1.data.health, 2);
    }

    /// <summary>Base stats of a fresh player: gun damage 1, attackSpeed 0.3, projectileSpeed 1, reload 2 + 0,
    /// knockback 1, reflects 0, ammo 3, health 100, movement/jump/gravity 1, lifeSteal 0, jumps 0, block cooldown 4.</summary>
    [Theory]
    [InlineData("Long Barrel", "LONG BARREL", "speed 1.78 damage 1.13")]
    [InlineData("Bunny Hop", "HOP!", "jump 1.455 jumps 1")]
    [InlineData("Thick Skin", "THICK SKIN", "health 165 damage 0.93")]
    [InlineData("Marksman", "STEADY", "damage 1.325 speed 1.39 attack 0.3315")]
    [InlineData("Featherweight", "FEATHER", "gravity 0.48 move 1.13 health 86")]
    [InlineData("All Stats Up", "ALL UP!", "damage 1.2 attack 0.264 reload 1.76 speed 1.2 knock 1.2 ammo 4 health 120 move 1.15 jump 1.15 steal 0.05 block 3.52")]
    [InlineData("Leech Fang", "FANGS OUT", "steal 0.2 damage 0.9")]
    [InlineData("Iron Will", "IRON WILL", "health 130 block 3.4")]
    [InlineData("Rubber Rounds", "BOING", "reflects 1 speed 1.1 damage 0.95")]
    [InlineData("Heavy Metal", "HEAVY METAL", "damage 1.4 speed 0.8 attack 0.333")]
    [InlineData("Quick Fingers", "QUICK!", "reload 1.4 attack 0.27 damage 0.93")]
    [InlineData("Marathon Runner", "RUN!", "move 1.3 health 110")]
    [InlineData("Anchor", "ANCHORED", "health 150 gravity 1.4")]
    [InlineData("Overstuffed Magazine", "STUFFED", "ammo 7 reloadAdd 0.25")]
    [InlineData("Energy Drink", "PSSSHT!", "move 1.2 attack 0.27 health 90")]
    public void StatCardSetsItsStatsAtThePickAndShowsItsCueAtBattleStart(string card, string word, string changes)
    {
        Fight(P0, card);
        Assert.True(Popped(word));
        var want = new System.Collections.Generic.Dictionary<string, float>
        {
            ["damage"] = 1f, ["attack"] = 0.3f, ["speed"] = 1f, ["reload"] = 2f, ["reloadAdd"] = 0f, ["knock"] = 1f,
            ["reflects"] = 0f, ["ammo"] = 3f, ["health"] = 100f, ["move"] = 1f, ["jump"] = 1f, ["gravity"] = 1f,
            ["steal"] = 0f, ["jumps"] = 0f, ["block"] = 4f,
        };
        var parts = changes.Split(' ');
        // changes holds space-separated name and value pairs, each overwriting a base value; the
        // invariant culture reads the decimal point the same on any locale.
        for (int i = 0; i < parts.Length; i += 2) { want[parts[i]] = float.Parse(parts[i + 1], System.Globalization.CultureInfo.InvariantCulture); }
        Gun g = Gun(P0);
        var s = P0.data.stats;
        var have = new System.Collections.Generic.Dictionary<string, float>
        {
            ["damage"] = g.damage, ["attack"] = g.attackSpeed, ["speed"] = g.projectileSpeed, ["reload"] = g.reloadTime,
            ["reloadAdd"] = g.reloadTimeAdd, ["knock"] = g.knockback, ["reflects"] = g.reflects, ["ammo"] = Ammo(P0).maxAmmo,
            ["health"] = P0.data.maxHealth, ["move"] = s.movementSpeed, ["jump"] = s.jump, ["gravity"] = s.gravity,
            ["steal"] = s.lifeSteal, ["jumps"] = s.numberOfJumps, ["block"] = Block(P0).Cooldown(),
        };
        // Every tracked stat is checked, so a card that changes anything it should not fails here
        // with the stat name and its live value.
        foreach (var k in want.Keys) { Assert.True(System.Math.Abs(want[k] - have[k]) < 0.001f, card + " " + k + ": " + have[k]); }
        Fire(P0);
        Run(0.7f);
        // A shot takes 55 times the damage multiplier: Long Barrel at 1.13 leaves 100 − 62.15 =
        // 37.85.
        Assert.Equal(100f - 55f * want["damage"], P1.data.health, 2);
        Run(0.6f);
        // By 1.3 s after the fight starts the cue word has gone.
        Assert.False(Popped(word));
    }
}
