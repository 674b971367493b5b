/*
 * Each block card is checked through the same sequence: picking the card, letting a frame run,
 * placing P1 and blocking with P0, then advancing time with Run or FrameLoop.Step and asserting on
 * health, live object counts, velocities or stats. The helpers compose in layers: BlockAt calls
 * Pick and then blocks, and Reblock clears only the game's block cooldown, so any refusal that
 * follows comes from the card's own cooldown or limits. Expected healths are worked from a start
 * of 100. Count and BulletVelocity read whatever objects are live in the scene at that moment.
 */
using System.Linq;
using MildMayhem.Effects;
using UnityEngine;
using Xunit;

/// <summary>
/// The cards that act when their owner blocks: each picked by P0 through the pick path, the hooks
/// fired, P1 put at a distance to the right of P0 (x = -10), then P0 blocks and frames run.
/// </summary>
public class BlockCardTests : GameTest
{
    /// <summary>The pick and the hooks, then one frame, as the game runs frames before anyone blocks.</summary>
    private void Pick(Player p, params string[] cards)
    {
        Fight(p, cards);
        FrameLoop.Step(Match.Frame);
    }

    /// <summary>P0 picks the cards, P1 stands that far to its right, P0 blocks.</summary>
    private void BlockAt(float distance, params string[] cards)
    {
        Pick(P0, cards);
        // P0 stands at x = -10, so a distance of 8 puts P1 at x = -2.
        Place(P1, -10f + distance);
        // Asserting the block here makes a refused block fail at its cause, not at a later health
        // check.
        Assert.True(Block(P0).TryBlock());
    }

    /// <summary>Blocks again at once: the game's own block cooldown cleared, the card's left as it is.</summary>
    private static void Reblock(Player p)
    {
        Block(p).ResetCD(false);
        Assert.True(Block(p).TryBlock());
    }

    /// <summary>
    /// Counts live objects of type T, so effects that have been destroyed no longer count.
    /// </summary>
    private static int Count<T>() where T : Object => Object.FindObjectsOfType<T>().Length;

    /// <summary>
    /// Single throws unless exactly one MoveTransform is live, so every call also checks that one
    /// bullet is in flight.
    /// </summary>
    private static Vector3 BulletVelocity() => Object.FindObjectsOfType<MoveTransform>().Single().velocity;

    // ------------------------------------------------------------------ one test per card

    [Fact]
    public void BananaPeelSpeedsUpAndSlowsJumpsForTwoSecondsAndAddsBlockCooldown()
    {
        BlockAt(20f, "Banana Peel");
        // The block cooldown reads 4.2 once the card is held.
        Assert.Equal(4.2f, Block(P0).Cooldown(), 3);
        Assert.Equal(1.45f, P0.data.stats.movementSpeed, 3);
        Assert.Equal(0.85f, P0.data.stats.jump, 3);
        Run(1f);
        Reblock(P0);   // extends, never stacks
        // The first block ends at 2 s, so still reading 1.45 at 2.5 s shows the reblock at 1 s
        // restarted the 2 s window, which now ends at 3 s. The check at 3.1 s lands after that
        // end.
        Assert.Equal(1.45f, P0.data.stats.movementSpeed, 3);
        Run(1.5f);
        Assert.Equal(1.45f, P0.data.stats.movementSpeed, 3);
        Run(0.6f);
        Assert.Equal(1f, P0.data.stats.movementSpeed, 3);
        Assert.Equal(1f, P0.data.stats.jump, 3);
    }

    [Fact]
    public void RubberDuckRampageThrowsFiveDucksThatBonkAndSlamTheEnemyIntoTheWall()
    {
        BlockAt(20f, "Rubber Duck Rampage");
        Assert.Equal(5, Count<DuckBody>());
        Run(1f);
        Assert.Equal(18f, P1.transform.position.x, 2);   // thrown against the arena's edge
        // At least one bonk of 8 % and a slam of 12-30 % (at least 18.5 % above the slam speed).
        Assert.InRange(P1.data.health, 1f, 100f - 8f - 18.5f);
    }

    [Fact]
    public void PokeBallHitsForEightPercentAndReleasesACritterThatFightsForTenSeconds()
    {
        BlockAt(20f, "Poke Ball");
        Run(0.95f);
        // The hit is 8 % of 100.
        Assert.Equal(92f, P1.data.health, 2);
        Assert.Equal(1, Count<CritterActor>());
        Run(10.2f);
        // By 10.2 s the critter has had its ten seconds, so it must have dealt damage and then be
        // gone.
        Assert.True(P1.data.health < 92f);
        Assert.Equal(0, Count<CritterActor>());
    }

    [Fact]
    public void PartyPopperShootsARingOfTwelveStarsOfFifteenPercent()
    {
        int before = Bolt.ActiveCount;
        BlockAt(3f, "Party Popper");
        // The count is compared with the one taken before the block, so bolts from earlier work
        // don't count.
        Assert.Equal(before + 12, Bolt.ActiveCount);
        Run(1f);
        Assert.Equal(70f, P1.data.health, 2);   // two stars of the seeded ring reach P1
    }

    [Fact]
    public void LighterSpraysFlamesOfTwoAndAHalfPercentForOnePointTwoSeconds()
    {
        P0.data.aimDirection = Vector3.right;
        BlockAt(3f, "Lighter");
        Run(0.5f);
        Reblock(P0);   // a block mid-spray neither restarts nor extends it
        Run(1.3f);
        // The spread is not seeded, but at 3 units every flame of the spray (one each 5 frames) hits.
        Assert.Equal(62.5f, P1.data.health, 2);
        Assert.Equal(0, Count<Bolt>());
    }

    [Fact]
    public void TimeBubbleSlowsEnemyBulletsInsideTo35PercentAndGivesTheSpeedBackWhenTheyLeave()
    {
        BlockAt(20f, "Time Bubble");
        Place(P0, -10f, 5f);   // the bubble follows its owner, who hangs there
        P0.data.stats.gravity = 0f;
        Fire(P1, Vector3.left);   // passes 5 below P0, through the bubble, and never hits
        Run(0.45f);
        // The bullet moves at 45 and is slowed to 35 %, which gives 15.75.
        Assert.Equal(45f * 0.35f, BulletVelocity().magnitude, 2);
        var bullet = Object.FindObjectsOfType<MoveTransform>().Single();
        while (bullet.transform.position.x > -16f) FrameLoop.Step(Match.Frame);
        Assert.Equal(45f, BulletVelocity().magnitude, 2);
    }

    [Fact]
    public void CampfireHealsTheOwnerFiveAndBurnsANearbyEnemyFourPercentEachSecond()
    {
        Pick(P0, "Campfire");
        // Health is set to 50 so that the heals can be seen as 55 and then 60.
        P0.data.health = 50f;
        // The enemy stands 3 units from the owner.
        Place(P1, -7f);
        Block(P0).TryBlock();
        FrameLoop.Step(Match.Frame);
        Assert.Equal(55f, P0.data.health, 2);
        Assert.Equal(96f, P1.data.health, 2);
        // After 1.05 s one more tick has come: the owner is +5 at 60 and the enemy -4 at 92.
        Run(1.05f);
        Assert.Equal(60f, P0.data.health, 2);
        Assert.Equal(92f, P1.data.health, 2);
    }

    [Fact]
    public void QuickDrawRefillsTheMagazine()
    {
        Pick(P0, "Quick Draw");
        Fire(P0);
        Run(0.4f);
        Fire(P0);
        // The magazine stands at 1 after two shots, and the block brings it back to 3.
        Assert.Equal(1, Ammo(P0).currentAmmo);
        Block(P0).TryBlock();
        Assert.Equal(3, Ammo(P0).currentAmmo);
    }

    [Fact]
    public void AxeThrowHitsFourteenPercentOnTheWayOutAndAgainOnTheWayBack()
    {
        P0.data.aimDirection = Vector3.right;
        BlockAt(6f, "Axe Throw");
        Run(0.5f);
        Assert.Equal(86f, P1.data.health, 2);
        Run(0.7f);
        // The return trip hits again: 86 - 14 = 72.
        Assert.Equal(72f, P1.data.health, 2);
        Assert.Equal(0, Count<MmAxe>());
    }

    [Fact]
    public void BladestormThrowsARingOfTenBladesOfSixPercent()
    {
        int before = Bolt.ActiveCount;
        BlockAt(2f, "Bladestorm");
        Assert.Equal(before + 10, Bolt.ActiveCount);
        Run(1f);
        // The ring's start angle is not seeded: two or three of the ten blades pass within reach of P1.
        int blades = Mathf.RoundToInt((100f - P1.data.health) / 6f);
        Assert.Contains(blades, new[] { 2, 3 });
        Assert.Equal(100f - 6f * blades, P1.data.health, 2);
    }

    [Fact]
    public void TeslaCoilZapsAnEnemyWithinTwelveUnitsForNinePercent()
    {
        BlockAt(8f, "Tesla Coil");
        // The zap lands at the moment of the block, with no time run.
        Assert.Equal(91f, P1.data.health, 2);
    }

    [Fact]
    public void BlackMagnetPullsAnEnemyWithinTenUnitsTowardTheOwnerAndHitsForFourPercent()
    {
        BlockAt(8f, "Black Magnet");
        Assert.Equal(96f, P1.data.health, 2);
        // P1 is to the right of P0, so the pull toward the owner is a negative x velocity.
        Assert.Equal(-22f, P1.data.playerVel.velocity.x, 2);
        Run(0.5f);
        // P1 starts at x = -2, so it must have moved at least 3 units toward the owner.
        Assert.True(P1.transform.position.x < -5f);
    }

    [Fact]
    public void SmokeScreenRemovesEnemyBulletsInsideTheCloudAndLetsTheOwnersOut()
    {
        BlockAt(20f, "Smoke Screen");
        Fire(P1);
        Fire(P0);
        Run(1f);
        // P0's health staying at 100 shows that P1's bullet was removed inside the cloud. P1's
        // drop shows that P0's own bullet got out.
        Assert.Equal(100f, P0.data.health, 2);
        Assert.Equal(45f, P1.data.health, 2);
    }

    [Fact]
    public void TrapsArmAfterThreeSecondsAndSnapForHalfTheEnemysMaxHealth()
    {
        BlockAt(20f, "Traps");
        Run(2.9f);
        // P1 is placed 1 unit from P0, where the trap was laid.
        Place(P1, -9f);
        FrameLoop.Step(Match.Frame);
        Assert.Equal(100f, P1.data.health, 2);
        Run(0.2f);
        // By 3.1 s the trap has armed and snapped: 50 of P1's max of 100.
        Assert.Equal(50f, P1.data.health, 2);
        Assert.True(P1.data.playerVel.velocity.x > 0f);
    }

    [Fact]
    public void FireworkLauncherSendsThreeHomingFireworksOfNinePercent()
    {
        BlockAt(10f, "Firework Launcher");
        Assert.Equal(3, Count<Bolt>());
        Run(2.5f);
        // All three fireworks hit: 100 - 3 × 9 = 73.
        Assert.Equal(73f, P1.data.health, 2);
    }

    [Fact]
    public void BulletEaterEatsEnemyBulletsWithinSevenUnitsAndHealsFourPercentEach()
    {
        Pick(P0, "Bullet Eater");
        P0.data.health = 50f;
        Fire(P1);
        Fire(P0);   // its own bullet is not eaten
        Run(0.28f);
        Block(P0).TryBlock();
        FrameLoop.Step(Match.Frame);
        // One eaten bullet heals 4: 50 + 4 = 54.
        Assert.Equal(54f, P0.data.health, 2);
        // The one ProjectileHit left is P0's own bullet, which goes on to hit P1.
        Assert.Equal(1, Count<ProjectileHit>());
        Run(0.5f);
        Assert.Equal(45f, P1.data.health, 2);
    }

    [Fact]
    public void StormCallerStrikesTheNearestEnemyForTwentyEightPercentASecondLater()
    {
        BlockAt(20f, "Storm Caller");
        Run(0.9f);
        Assert.Equal(100f, P1.data.health, 2);
        Run(0.2f);
        // The strike lands between 0.9 s and 1.1 s after the block.
        Assert.Equal(72f, P1.data.health, 2);
    }

    [Fact]
    public void MineLayerDropsAMineThatArmsAndBlastsAnEnemyThatComesClose()
    {
        BlockAt(20f, "Mine Layer");
        Place(P1, -9f);
        Run(0.7f);
        Assert.Equal(100f, P1.data.health, 2);
        Run(0.2f);
        // 24 % with the blast's falloff over 0.37 of its 3.4 reach.
        Assert.Equal(77.05, P1.data.health, 0.05);
    }

    [Fact]
    public void NovaBlockBlastsEnemiesAroundTheOwnerAndPushesThemAway()
    {
        BlockAt(3f, "Nova Block");
        // 8 % with the falloff over 2.15 of its 5 reach.
        Assert.Equal(93.38, P1.data.health, 0.05);
        Assert.True(P1.data.playerVel.velocity.x > 10f);
    }

    // ------------------------------------------------------------------ rules and error paths

    [Theory]
    [InlineData("Tesla Coil", 91f, 82f)]   // MmBlockEffect
    [InlineData("Storm Caller", 72f, 44f)] // a hand-written cooldown
    public void ABlockInsideTheCardCooldownDoesNothingAndRoundStartMakesTheCardReady(string card, float first, float second)
    {
        BlockAt(8f, card);
        Run(1.1f);
        Reblock(P0);
        Run(1.1f);
        // The reblock at 1.1 s falls inside the card's cooldown, so the health is unchanged from
        // the first block.
        Assert.Equal(first, P1.data.health, 2);
        Match.Hook("RoundStart");
        // The RoundStart hook makes the card ready again, and the second hit lands: 91 → 82 for
        // the coil, 72 → 44 for the storm.
        Reblock(P0);
        Run(1.1f);
        Assert.Equal(second, P1.data.health, 2);
    }

    [Theory]
    [InlineData("Tesla Coil", 12.5f)]
    [InlineData("Black Magnet", 10.5f)]
    [InlineData("Nova Block", 6f)]
    [InlineData("Campfire", 4f)]
    public void AnEnemyOutOfTheCardsReachIsLeftAlone(string card, float distance)
    {
        // Each distance lies just beyond the card's reach, for example 12.5 against the coil's 12.
        BlockAt(distance, card);
        Run(0.1f);
        Assert.Equal(100f, P1.data.health);
        // A zero velocity shows that P1 was also not pushed or pulled.
        Assert.Equal(Vector2.zero, P1.data.playerVel.velocity);
    }

    [Fact]
    public void ASecondCopyRaisesTheCardsCount()
    {
        BlockAt(20f, "Rubber Duck Rampage", "Rubber Duck Rampage");
        // One copy throws 5 ducks, and the second copy adds one more.
        Assert.Equal(6, Count<DuckBody>());
    }

    [Fact]
    public void PokeBallWithNoEnemyLeftThrowsNothingAndKeepsItsCooldown()
    {
        Pick(P0, "Poke Ball");
        P1.data.dead = true;
        int before = Bolt.ActiveCount;
        Block(P0).TryBlock();
        // Nothing is thrown while P1 is dead.
        Assert.Equal(before, Bolt.ActiveCount);
        P1.GetComponent<HealthHandler>().Revive(true);
        FrameLoop.Step(Match.Frame);
        Reblock(P0);
        // The bolt on the reblock shows that the empty block did not spend the card's cooldown.
        Assert.Equal(before + 1, Bolt.ActiveCount);
    }

    [Fact]
    public void TrapsAreFivePerRoundAndGoAtTheEndOfTheBattle()
    {
        Pick(P0, "Traps");
        // There are six blocks 1.05 s apart; the sixth finds the round's five traps used up.
        for (int i = 0; i < 6; i++) { Reblock(P0); Run(1.05f); }
        Assert.Equal(5, Count<TrapFx>());
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "NO TRAPS LEFT");
        Match.Hook("PointEnd");
        FrameLoop.Step(Match.Frame);
        Assert.Equal(0, Count<TrapFx>());
        // RoundStart gives the traps back, and a block lays one again.
        Match.Hook("RoundStart");
        Reblock(P0);
        Assert.Equal(1, Count<TrapFx>());
    }

    [Fact]
    public void MineLayerKeepsThreeMinesAndRemovesTheOldest()
    {
        Pick(P0, "Mine Layer");
        // Mines are laid at x = -10, -7, -4 and -1, 3.05 s apart.
        for (int i = 0; i < 4; i++) { Place(P0, -10f + 3f * i); Reblock(P0); Run(3.05f); }
        FrameLoop.Step(Match.Frame);
        var xs = Object.FindObjectsOfType<MineFx>().Select(m => m.transform.position.x).OrderBy(x => x);
        // The first mine, at -10, is the one removed.
        Assert.Equal(new[] { -7f, -4f, -1f }, xs);
    }

    [Fact]
    public void PartyPopperPopsOnlyInBattle()
    {
        Pick(P0, "Party Popper");
        Match.Hook("PointEnd");
        int before = Bolt.ActiveCount;
        Block(P0).TryBlock();
        // After the PointEnd hook, a block spawns no bolt.
        Assert.Equal(before, Bolt.ActiveCount);
    }

    [Fact]
    public void ABlockReflectsNearbyEnemyBeesBackAtTheirOwner()
    {
        FrameLoop.Step(Match.Frame);   // the players of the new game are seen from this frame on
        Fight(P1, "Bee Swarm");
        for (int i = 0; i < 4; i++) { Ammo(P1).currentAmmo = 3; Fire(P1, Vector3.up); Run(0.35f); }
        var bees = Object.FindObjectsOfType<Bolt>();
        Assert.Equal(6, bees.Length);
        // The block waits until the nearest bee is within 4.5 of P0.
        while (bees.Min(b => Vector2.Distance(b.transform.position, P0.transform.position)) > 4.5f) { FrameLoop.Step(Match.Frame); }
        Block(P0).TryBlock();
        // Every bee that is still live and within 5 of P0 must now be owned by P0.
        Assert.All(bees.Where(b => b != null && Vector2.Distance(b.transform.position, P0.transform.position) <= 5f),
            b => Assert.Equal(P0, b.Owner));
        Run(3f);
        // P1 losing health shows that the reflected bees turned back and hit their first owner.
        Assert.True(P1.data.health < 100f);
    }
}
