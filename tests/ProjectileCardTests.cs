/*
 * Plays projectile cards through the pick path and checks their effects in numbers: damage taken,
 * counts of spawned Bolts, and knockback speed. A gun bullet hits for 55 and a fresh player has
 * 100 health. Helpers remove the fire delay (Rapid), give 1000 health so several volleys can land
 * without a kill (Tough), and step frames until a knock shows (StepUntilKnocked). The last three
 * tests check shared rules: end bursts need a running battle and a living owner, a peer's copy
 * deals no extras, and beam hits count for the Smash meter.
 */
using System.Linq;
using MildMayhem.Effects;
using UnityEngine;
using Xunit;

/// <summary>Cards that add projectiles or steer bullets in flight, played through the pick path.</summary>
public class ProjectileCardTests : GameTest
{
    /// <summary>No cooldown between shots and a deep magazine, so each Fire is one more volley.</summary>
    private static void Rapid(Player p)
    {
        // An attack speed of 0 lets each Fire shoot at once.
        Gun(p).attackSpeed = 0f;
        Ammo(p).maxAmmo = Ammo(p).currentAmmo = 99;
    }

    /// <summary>
    /// 1000 health keeps the target alive through every volley, so the damage totals can be
    /// compared exactly.
    /// </summary>
    private static void Tough(Player p) => p.data.maxHealth = p.data.health = 1000f;

    /// <summary>
    /// Volley bonuses show as Bolt objects, counted per owner so the enemy's shots are not
    /// included.
    /// </summary>
    private static int Bolts(Player owner) => Object.FindObjectsOfType<Bolt>().Count(b => b.Owner == owner);

    private static Vector2 StepUntilKnocked(Player p)
    {
        // Steps at most 120 frames; if no knock lands, the zero velocity is returned and the check
        // fails.
        for (int i = 0; i < 120 && p.data.playerVel.velocity == Vector2.zero; i++) FrameLoop.Step(Match.Frame);
        return p.data.playerVel.velocity;
    }

    [Fact]
    public void BoomerangBulletsHitHarderAndComeBackAsAmmo()
    {
        Fight(P0, "Boomerang Bullets");
        Fire(P0);
        Run(0.5f);
        // 55 x 1.35 = 74.25, leaving 25.75.
        Assert.Equal(100f - 55f * 1.35f, P1.data.health, 3);
        Place(P0, -16f);
        // Gravity is off so P1 stays above the shot and the bullet misses, flies out and returns.
        Place(P1, 10f, 8f);   // hangs above the bullet's path
        P1.data.stats.gravity = 0f;
        Fire(P0, Vector2.right);
        Assert.Equal(1, Ammo(P0).currentAmmo);
        Run(2f);
        // The returning bullet gives its round back, 1 to 2, and then no bullet is left.
        Assert.Equal(2, Ammo(P0).currentAmmo);
        Assert.Empty(Object.FindObjectsOfType<ProjectileHit>());
    }

    [Fact]
    public void BrimstoneBulletsDealNothingWhileTheBeamBurnsAndThrows()
    {
        Fight(P0, "Brimstone");
        Fire(P0);
        // The bullet itself carries zero damage; all harm comes from the beam.
        Assert.Equal(0f, Object.FindObjectsOfType<ProjectileHit>().Single().damage);
        Run(0.6f);
        Assert.Empty(Object.FindObjectsOfType<ProjectileHit>());
        // Burn ticks of at least 5 x 2.5 = 12.5 cap health at 87.5, and 46 sets the floor on the
        // total.
        Assert.InRange(P1.data.health, 46f, 100f - 5 * 2.5f);
        Assert.True(P1.transform.position.x > 13f);
    }

    [Fact]
    public void SingularityFifthVolleyOpensAHoleThatEatsEnemyBulletsChewsAndBlows()
    {
        Fight(P0, "Singularity");
        Rapid(P0);
        Tough(P1);
        Place(P1, 0f);
        // Four upward volleys miss and add no Bolt; the fifth spawns the one that opens the hole.
        for (int i = 0; i < 4; i++) Fire(P0, Vector2.up);
        Assert.Equal(0, Bolts(P0));
        Fire(P0);
        Assert.Equal(1, Bolts(P0));
        Run(1f);
        Assert.NotEmpty(Object.FindObjectsOfType<BlackHole>());
        Fire(P1);
        Run(4f);
        // The hole swallows P1's shot, so P0 takes nothing.
        Assert.Equal(100f, P0.data.health);
        Assert.Empty(Object.FindObjectsOfType<BlackHole>());
        // From 1000, P1 loses between 500 and 530 to the hole's chewing and blast.
        Assert.InRange(P1.data.health, 470f, 500f);
    }

    [Fact]
    public void EchoChamberReplaysTheShotForSixtyPercent()
    {
        Fight(P0, "Echo Chamber");
        Fire(P0);
        Run(1.5f);
        // 55 + 55 x 0.6 = 88, leaving 12.
        Assert.Equal(100f - 55f - 55f * 0.6f, P1.data.health, 3);
    }

    [Fact]
    public void BeeSwarmFourthVolleyReleasesSixPoisonousBees()
    {
        Fight(P0, "Bee Swarm");
        Rapid(P0);
        Tough(P1);
        for (int i = 0; i < 3; i++) Fire(P0);
        Assert.Equal(0, Bolts(P0));
        Fire(P0);
        // Six bees appear on the fourth volley, and all of them are gone after five seconds.
        Assert.Equal(6, Bolts(P0));
        Run(5f);
        Assert.Equal(0, Bolts(P0));
        // 220 from bullets plus 240 from bee stings, plus between 60 and 70 of poison.
        Assert.InRange(P1.data.health, 1000f - 4 * 55f - 6 * 40f - 70f, 1000f - 4 * 55f - 6 * 40f - 60f);
    }

    [Fact]
    public void MasterSwordBeamsAtFullHealthAndSpinsOnBlock()
    {
        Fight(P0, "Master Sword");
        Tough(P1);
        Fire(P0);
        Run(1.5f);
        // At full health the volley adds a 120 beam to the 55 bullet.
        Assert.Equal(1000f - 55f - 120f, P1.data.health, 2);
        P0.data.health = 90f;
        Fire(P0);
        Run(1.5f);
        // At 90 health only the second bullet lands: 55 more, with no beam.
        Assert.Equal(1000f - 110f - 120f, P1.data.health, 2);
        Place(P1, -6f);
        Block(P0).TryBlock();
        // At 6 units away the spin's 200 is scaled by Lerp(1, 0.8, 0.7) = 0.86, so it deals 172.
        Assert.Equal(1000f - 230f - 200f * Mathf.Lerp(1f, 0.8f, 3.15f / 4.5f), P1.data.health, 2);
    }

    [Fact]
    public void TripleTapThirdVolleyAddsTwoBolts()
    {
        Fight(P0, "Triple Tap");
        Rapid(P0);
        Tough(P1);
        Place(P1, -4f);
        Fire(P0);
        Fire(P0);
        Assert.Equal(0, Bolts(P0));
        Fire(P0);
        Assert.Equal(2, Bolts(P0));
        Run(1f);
        // Three bullets of 55 plus two Bolts of 80: 325 in all.
        Assert.Equal(1000f - 3 * 55f - 2 * 80f, P1.data.health, 2);
    }

    [Fact]
    public void ShrapnelSplintersWhereTheBulletEnds()
    {
        Fight(P0, "Shrapnel");
        Fire(P0);
        Run(1f);
        // The bullet's 55, plus four splinters of 4 each.
        Assert.Equal(100f - 55f - 4 * 4f, P1.data.health, 3);
    }

    [Fact]
    public void ClusterShotFourthBulletBurstsIntoFiveBolts()
    {
        Fight(P0, "Cluster Shot");
        Rapid(P0);
        Tough(P1);
        for (int i = 0; i < 4; i++) Fire(P0);
        Run(1f);
        // Four bullets of 55 plus five Bolts of 50: 470.
        Assert.Equal(1000f - 4 * 55f - 5 * 50f, P1.data.health, 2);
    }

    [Fact]
    public void SpiralBurstSixthVolleySpraysFourteenStars()
    {
        Fight(P0, "Spiral Burst");
        Rapid(P0);
        // Fired upward so nothing hits; five volleys leave no star behind.
        for (int i = 0; i < 5; i++) Fire(P0, Vector2.up);
        Run(0.6f);
        Assert.Equal(0, Bolts(P0));
        Fire(P0, Vector2.up);
        Run(0.8f);
        Assert.Equal(14, Bolts(P0));
    }

    [Fact]
    public void RocketLauncherBulletsExplodeWhereTheyEndAtTheirVolleysDamageMultiplier()
    {
        Fight(P0, "Rocket Launcher", "Boomerang Bullets");
        Fire(P0);
        Run(1f);
        // (55 + 14) x 0.85 x 1.35 = 79.18: the volley's Boomerang multiplier also scales the
        // blast.
        Assert.Equal(100f - (55f + 14f) * 0.85f * 1.35f, P1.data.health, 2);
        // The blast throws P1 past x 10.5.
        Assert.True(P1.transform.position.x > 10.5f);
    }

    [Fact]
    public void SmashBrosHitsRaiseTheMeterAndTheKnockUntilTheRoundResets()
    {
        Fight(P0, "Smash Bros");
        Tough(P1);
        Fire(P0);
        // Knock is 10 + 0.45 x meter; the first hit puts the meter at 9, so the knock is 14.05.
        Assert.Equal(10f + 0.45f * 9f, StepUntilKnocked(P1).magnitude, 3);
        Run(3f);
        Fire(P0);
        // The second hit takes the meter to 18, so the knock is 18.1.
        Assert.Equal(10f + 0.45f * 18f, StepUntilKnocked(P1).magnitude, 3);
        Run(3f);
        Match.Hook("RoundStart");
        Fire(P0);
        // RoundStart resets the meter, so the knock is back to 14.05.
        Assert.Equal(10f + 0.45f * 9f, StepUntilKnocked(P1).magnitude, 3);
    }

    [Fact]
    public void HomingBirdHoldsOneRoundHoversThenDives()
    {
        Fight(P0, "Homing Bird");
        Assert.Equal(1, Ammo(P0).maxAmmo);
        Fire(P0);
        var move = Object.FindObjectsOfType<MoveTransform>().Single();
        Run(0.3f);
        // The bird hovers at a standstill for at least 0.3 seconds.
        Assert.Equal(Vector3.zero, move.velocity);
        for (int i = 0; i < 60 && move.velocity == Vector3.zero; i++) FrameLoop.Step(Match.Frame);
        // Then it dives at a speed of 60 and deals the usual 55.
        Assert.Equal(60f, move.velocity.magnitude, 3);
        Run(0.5f);
        Assert.Equal(45f, P1.data.health, 3);
        Match.Hook("GameStart");
        FrameLoop.Step(Match.Frame);
        // GameStart gives back the ammo the card took away.
        Assert.Equal(3, Ammo(P0).maxAmmo);
    }

    [Fact]
    public void ChainZapThirdVolleyZapsTheNearestEnemyAndJumpsOn()
    {
        Fight(P0, "Chain Zap");
        Rapid(P0);
        Place(P1, 2f);
        // A second enemy farther off, so the zap has a next target to jump to.
        Player p2 = PlayerManager.instance.CreatePlayer(1, new Vector3(8f, Match.StartPoints[1].y, 0f));
        Fire(P0, Vector2.up);
        Fire(P0, Vector2.up);
        Assert.Equal(100f, P1.data.health);
        Fire(P0, Vector2.up);
        // The third volley zaps the nearest enemy, P1 at x 2, for 9, then jumps on to p2 for 9 x
        // 0.7 = 6.3.
        Assert.Equal(91f, P1.data.health, 3);
        Assert.Equal(100f - 9f * 0.7f, p2.data.health, 3);
    }

    // ---- the rules these cards rest on

    [Fact]
    public void EndBurstsNeedABattleAndALivingOwner()
    {
        Fight(P0, "Rocket Launcher");
        Fire(P0);
        Match.Hook("PointEnd");
        Run(1f);
        // PointEnd came before the bullet ended, so only the direct 55 x 0.85 lands, with no 14
        // blast.
        Assert.Equal(100f - 55f * 0.85f, P1.data.health, 2);
        Match.Hook("BattleStart");
        Run(1f);
        Fire(P0);
        // With the owner dead, the second bullet's end makes no blast either.
        P0.data.dead = true;
        Run(1f);
        Assert.Equal(100f - 2 * 55f * 0.85f, P1.data.health, 2);
    }

    [Fact]
    public void APeersCopyOfTheCardsDealsNoDamageOrKnock()
    {
        Fight(P0, "Chain Zap", "Smash Bros");
        Rapid(P0);
        Tough(P1);
        Place(P1, 2f);
        // P0 becomes a peer's copy: the card extras must do nothing, and only the plain bullets
        // hurt.
        P0.data.view.IsMine = false;
        for (int i = 0; i < 3; i++) Fire(P0);
        Run(0.5f);
        Assert.Equal(1000f - 3 * 55f, P1.data.health, 2);
        Assert.Equal(Vector2.zero, P1.data.playerVel.velocity);
    }

    [Fact]
    public void BrimstoneBeamHitsAlsoRaiseTheSmashMeter()
    {
        Fight(P0, "Smash Bros", "Brimstone");
        Tough(P1);
        Fire(P0);
        Vector2 v = StepUntilKnocked(P1);
        // A beam hit counts 4 on the meter: a knock of 11.8 along (1, 0.15) normalized, whose y
        // part is about 1.75.
        Assert.Equal((10f + 0.45f * 4f) * new Vector2(1f, 0.15f).normalized.y, v.y, 3);
    }
}
