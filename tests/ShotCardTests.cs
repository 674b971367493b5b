/*
 * Plays the cards that change shots through the ShotPipeline, one volley at a time, and checks
 * each bullet's damage and speed. It also checks the pipeline's rules: one roll per volley,
 * stacked copies, a failing modifier, and bullets found by the ammo scan. Volley aims at the other
 * player, runs the Attack coroutine frame by frame until the gun fires, then steps one more frame
 * and returns only the bullets that were not there before. Seeded cards are predicted by building
 * the same Rand seeds from the player's view id, 1001 for P0 and 1002 for P1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MildMayhem;
using MildMayhem.Effects;
using UnityEngine;
using Xunit;

/// <summary>The cards that change the shots through the ShotPipeline, and the pipeline rules they rest on.</summary>
public class ShotCardTests : GameTest
{
    // A gun bullet before the pipeline scales it (gun.damage 1), and its speed in units per second.
    const float Hit = 55f, Speed = 45f;

    /// <summary>
    /// Every live bullet owned by p, including those of earlier volleys still in flight.
    /// </summary>
    static List<ProjectileHit> Bullets(Player p) =>
        UnityEngine.Object.FindObjectsOfType<ProjectileHit>().Where(h => h.ownPlayer == p).ToList();

    /// <summary>Fires p's next volley at the other player, waiting for the gun, and returns its bullets a frame later.</summary>
    List<ProjectileHit> Volley(Player p)
    {
        // The earlier bullets are taken away at the end, so only this volley's bullets are
        // returned.
        var old = Bullets(p);
        Player other = p == P0 ? P1 : P0;
        p.data.aimDirection = (other.transform.position - p.transform.position).normalized;
        // The attack may wait up to 10 seconds for the gun's cooldown or reload.
        FrameLoop.RunToEnd(Attack(p), Match.Frame, 10f);
        // One more frame, after which the bullets are returned.
        FrameLoop.Step(Match.Frame);
        return Bullets(p).Where(b => !old.Contains(b)).ToList();
    }

    /// <summary>p's input: tries the trigger inside each frame until the gun fires.</summary>
    static IEnumerator Attack(Player p)
    {
        // It yields first, so each trigger try happens inside a frame, as player input would.
        do { yield return null; } while (!Gun(p).Attack());
    }

    /// <summary>
    /// Single fails if the volley has more or fewer than one bullet.
    /// </summary>
    float Shot(Player p) => Volley(p).Single().damage;

    float[] Shots(Player p, int n) => Enumerable.Range(0, n).Select(_ => Shot(p)).ToArray();

    static void Magazine(Player p, int n) { Ammo(p).maxAmmo = n; Ammo(p).currentAmmo = n; }

    static float SpeedOf(ProjectileHit b) => b.GetComponent<MoveTransform>().velocity.magnitude;

    // ---------------------------------------------------------------- the cards

    [Fact]
    public void SneezingFitArmsAfterSevenSecondsAndSpraysOneVolleyEvenFromAGunFiringEveryFrame()
    {
        Fight(P0, "Sneezing Fit");
        Assert.Equal(Hit, Shot(P0));
        // 6.8 seconds after the first shot the charge is close to arming, so it arms while the
        // every-frame volleys below are running.
        Run(6.8f);
        // A gun that fires every frame: the volley of the frame the charge arms in must not spend it.
        Gun(P0).attackSpeed = 0f;
        Magazine(P0, 100);
        var volleys = Enumerable.Range(0, 30).Select(_ => Volley(P0)).ToList();
        // Exactly one of the thirty volleys is the sneeze: five bullets at 55 x 0.3 = 16.5.
        var sneeze = Assert.Single(volleys, v => v.Count > 1);
        Assert.Equal(5, sneeze.Count);
        Assert.All(sneeze, b => Assert.Equal(Hit * 0.3f, b.damage, 2));
        // After the sneeze the gun is back to one bullet, no spread and damage 1.
        Assert.Equal(1, Gun(P0).numberOfProjectiles);
        Assert.Equal(0f, Gun(P0).spread, 4);
        Assert.Equal(1f, Gun(P0).damage, 4);
        Assert.Equal(Hit, volleys.Last().Single().damage, 2);
    }

    [Fact]
    public void CannonballPotatoFiresHeavySlowBulletsAndReloadsLater()
    {
        Fight(P0, "Cannonball Potato");
        var b = Volley(P0).Single();
        // 55 x 1.9 = 104.5 damage, moving at 45 x 0.75 = 33.75.
        Assert.Equal(Hit * 1.9f, b.damage, 2);
        Assert.Equal(Speed * 0.75f, SpeedOf(b), 2);
        Volley(P0);
        Volley(P0);
        Run(2.1f);
        // Three volleys empty the magazine; the reload finishes between 2.1 and 2.4 seconds later.
        Assert.Equal(0, Ammo(P0).currentAmmo);
        Run(0.3f);
        Assert.Equal(3, Ammo(P0).currentAmmo);
    }

    [Fact]
    public void RunningStartHitsHarderAtFullSprint()
    {
        Fight(P0, "Running Start");
        Assert.Equal(Hit, Shot(P0), 2);
        for (int i = 0; i < 30; i++)
        {
            // The velocity is forced every frame, so the card reads a full sprint; 55 x 1.4 = 77.
            P0.data.playerVel.velocity = new Vector2(20f, 0f);
            FrameLoop.Step(Match.Frame);
        }
        Assert.Equal(Hit * 1.4f, Shot(P0), 2);
    }

    [Fact]
    public void CoinFlipFlipsASeededCoinForEachMagazine()
    {
        Fight(P0, "Coin Flip");
        // Flip 1 is at the pick, flip 2 at RoundStart, then one per reload.
        for (int magazine = 2; magazine <= 4; magazine++)
        {
            // The seed mixes the view id with the magazine number; heads gives 77 on every shot of
            // that magazine, tails 44.
            bool heads = Rand.Make(1001 * 7919 + magazine * 104729).NextDouble() < 0.5;
            Assert.All(Shots(P0, 3), d => Assert.Equal(Hit * (heads ? 1.4f : 0.8f), d, 2));
        }
    }

    [Fact]
    public void WobblyRoundsWeaveSidewaysAndStillHit()
    {
        Fight(P0, "Wobbly Rounds");
        var b = Volley(P0).Single();
        // 66 damage at 49.5 speed.
        Assert.Equal(Hit * 1.2f, b.damage, 2);
        Assert.Equal(Speed * 1.1f, SpeedOf(b), 2);
        float most = 0f;
        // The loop stops early if the bullet is destroyed; the widest sideways swing must be
        // between 0.4 and 0.65.
        for (int i = 0; i < 20 && b != null; i++)
        {
            most = Mathf.Max(most, Mathf.Abs(b.transform.position.y - P0.transform.position.y));
            FrameLoop.Step(Match.Frame);
        }
        Assert.InRange(most, 0.4f, 0.65f);
        Run(0.3f);
        Assert.Equal(100f - Hit * 1.2f, P1.data.health, 2);
    }

    [Fact]
    public void PunchCardRefundsTheFifthVolley()
    {
        Fight(P0, "Punch Card");
        Magazine(P0, 10);
        Shots(P0, 4);
        // Four volleys spend 4 of 10; the fifth is refunded and the sixth spends again.
        Assert.Equal(6, Ammo(P0).currentAmmo);
        Shot(P0);
        Assert.Equal(6, Ammo(P0).currentAmmo);
        Shot(P0);
        Assert.Equal(5, Ammo(P0).currentAmmo);
    }

    [Fact]
    public void SlowBurnChargesWhileIdleAndFiresSlower()
    {
        Fight(P0, "Slow Burn");
        Run(4f);
        // Four idle seconds give the full 88.
        Assert.Equal(Hit * 1.6f, Shot(P0), 2);
        float at = Time.time;
        // Fired soon after, the shot has only recharged to 57.2–58.85, and the gun waited
        // 0.345–0.37 seconds.
        Assert.InRange(Shot(P0), Hit * 1.04f, Hit * 1.07f);
        Assert.InRange(Time.time - at, 0.345f, 0.37f);
    }

    [Fact]
    public void FourLeafCloverCritsOnSeededVolleys()
    {
        Fight(P0, "Four-Leaf Clover");
        Magazine(P0, 20);
        // Each volley number n has its own seed; a roll below 0.125 is a crit of 121.
        var expected = Enumerable.Range(1, 10)
            .Select(n => Rand.Make(1001 * 997 + n * 131).NextDouble() < 0.125 ? Hit * 2.2f : Hit).ToArray();
        // Ensures the seeds include at least one crit, so the test sees both outcomes.
        Assert.Contains(Hit * 2.2f, expected);
        Assert.Equal(expected, Shots(P0, 10), (a, b) => Math.Abs(a - b) < 0.01f);
    }

    [Fact]
    public void SnowballEffectGrowsTheBulletInFlight()
    {
        Fight(P0, "Snowball Effect");
        var b = Volley(P0).Single();
        // Right after firing the bullet is at 66–68.75; it reaches 88–90.75 after 0.2 seconds and
        // then kills P1.
        Assert.InRange(b.damage, Hit * 1.2f, Hit * 1.25f);
        Run(0.2f);
        Assert.InRange(b.damage, Hit * 1.6f, Hit * 1.65f);
        Run(0.3f);
        Assert.True(P1.data.dead);
    }

    [Fact]
    public void SlotMachineSpinsEverySeventhVolleyAndPaysOutLater()
    {
        // View 1002 rolls 0.87 (nothing), 0.13 (cherry), 0.47 (lemon) on its first three spins. Volleys
        // fired while a spin is pending do not count.
        Fight(P1, "Slot Machine");
        Magazine(P1, 40);
        // Health starts at 50 so a heal is visible.
        P1.data.health = 50f;
        foreach (float health in new[] { 50f, 70f, 70f })
        {
            Shots(P1, 7);
            Run(1.5f);
            // The cherry spin heals 20; the lemon spin leaves health as it is and pays out in the
            // volleys below.
            Assert.Equal(health, P1.data.health, 2);
        }
        // The lemon pays out: the next three volleys deal 88, and the fourth is plain again.
        Assert.Equal(new[] { Hit * 1.6f, Hit * 1.6f, Hit * 1.6f, Hit }, Shots(P1, 4), (a, b) => Math.Abs(a - b) < 0.01f);
    }

    [Fact]
    public void OpeningRushLastsTheFirstEightSeconds()
    {
        Fight(P0, "Opening Rush");
        // 99 within the first eight seconds, then the plain 55.
        Assert.Equal(Hit * 1.8f, Shot(P0), 2);
        Run(8f);
        Assert.Equal(Hit, Shot(P0), 2);
    }

    [Fact]
    public void RageMeterBuildsOverTheBattle()
    {
        Fight(P0, "Rage Meter");
        Assert.InRange(Shot(P0), Hit, Hit * 1.01f);
        Run(10f);
        // Ten seconds of battle build the bonus up to about 1.4.
        Assert.InRange(Shot(P0), Hit * 1.4f, Hit * 1.41f);
    }

    [Fact]
    public void UnderdogHitsHarderPerCardBehind()
    {
        // P1 gets four cards before P0 picks, so P0 is behind.
        foreach (var c in new[] { "Banana Peel", "Banana Peel", "Banana Peel", "Banana Peel" }) { Match.Pick(P1, Card(c)); }
        Fight(P0, "Underdog");
        // At this card gap the multiplier is 1.48: 81.4 damage.
        Assert.Equal(Hit * 1.48f, Shot(P0), 2);
    }

    [Fact]
    public void CollectorHitsHarderPerCardOwned()
    {
        Fight(P0, "Collector", "Banana Peel", "Banana Peel", "Banana Peel", "Banana Peel");
        // With five cards in hand the multiplier is 1.2: 66 damage.
        Assert.Equal(Hit * 1.2f, Shot(P0), 2);
    }

    [Fact]
    public void GrudgeGrowsWithHitsTakenUntilTheRoundResets()
    {
        Fight(P0, "Grudge");
        Volley(P1);
        Run(0.5f);
        Assert.Equal(100f - Hit, P0.data.health, 2);
        // One hit taken gives 1.07; RoundStart clears the count.
        Assert.Equal(Hit * 1.07f, Shot(P0), 2);
        Match.Hook("RoundStart");
        Assert.Equal(Hit, Shot(P0), 2);
    }

    [Fact]
    public void RailgunRoundMakesEveryFifthVolleyAFastSlugCountedPerRound()
    {
        Fight(P0, "Railgun Round");
        Magazine(P0, 20);
        // Four volleys before RoundStart are wiped, so the slug is the fifth volley after it.
        Shots(P0, 4);
        Match.Hook("RoundStart");
        for (int i = 0; i < 4; i++)
        {
            var b = Volley(P0).Single();
            Assert.Equal(Hit, b.damage, 2);
            Assert.Equal(Speed, SpeedOf(b), 2);
        }
        var slug = Volley(P0).Single();
        // The slug hits for 82.5.
        Assert.Equal(Hit * 1.5f, slug.damage, 2);
        // x1.8 speed lands as the pipeline's x1.5 cap.
        Assert.Equal(Speed * 1.5f, SpeedOf(slug), 2);
    }

    [Fact]
    public void PowerShotChargesForTenSecondsForOneCappedShot()
    {
        Fight(P0, "Power Shot");
        Run(9.5f);
        // At 9.5 seconds the charge is not ready, so the shot is plain.
        Assert.Equal(Hit, Shot(P0), 2);
        Run(0.6f);
        // x3 lands as the pipeline's x2.2 cap; the charge is used up.
        Assert.Equal(Hit * 2.2f, Shot(P0), 2);
        Assert.Equal(Hit, Shot(P0), 2);
    }

    [Fact]
    public void DurakHitsHardOnSeededTrumpDraws()
    {
        Fight(P0, "Durak");
        Magazine(P0, 20);
        int fight = MayhemEffect.Fight;
        // The trump is seeded by the fight number, and each volley's draw by its number and the
        // fight.
        int trump = Rand.Make(1001 * 6007 + fight * 41).Next(4);
        var expected = Enumerable.Range(1, 8)
            .Select(n => Rand.Make(1001 * 7507 + n * 131 + fight * 3).Next(4) == trump ? Hit * 2.2f : Hit).ToArray();
        // Ensures the seeds give both a trump and a plain draw.
        Assert.Contains(Hit * 2.2f, expected);
        Assert.Contains(Hit, expected);
        Assert.Equal(expected, Shots(P0, 8), (a, b) => Math.Abs(a - b) < 0.01f);
    }

    [Fact]
    public void BlackjackStandsOnABlockAndPaysTwentyOne()
    {
        // View 1001 draws 8, 10 (block: stand on 18, next volley x1.8), then 8, 8, 5 (21, x3 capped at 2.2).
        Fight(P0, "Blackjack");
        Magazine(P0, 20);
        Shots(P0, 2);
        // The block makes the hand stand on 18.
        Assert.True(Block(P0).TryBlock());
        Assert.Equal(new[] { Hit * 1.8f, Hit, Hit * 2.2f }, Shots(P0, 3), (a, b) => Math.Abs(a - b) < 0.01f);
    }

    [Fact]
    public void MonopolyRollsEveryFifthVolleyOnTheBoard()
    {
        // View 1002 rolls 5 (Jail), 5 (Chance: +10% health), 3 (a property); each volley is two bullets.
        Fight(P1, "Monopoly");
        Magazine(P1, 20);
        // Two bullets per volley; both must get the same result.
        Gun(P1).numberOfProjectiles = 2;
        // Chance's heal raises this 50 to 60.
        P1.data.health = 50f;
        var shots = Enumerable.Range(0, 15).Select(_ => Volley(P1).Select(b => b.damage).ToArray()).ToArray();
        Assert.All(shots, v => Assert.Equal(2, v.Length));
        // The fifth volley is Jail at 0.7, the tenth is Chance with no damage change, and the
        // fifteenth is a property at 1.05.
        Assert.Equal(new[] { Hit, Hit, Hit, Hit, Hit * 0.7f, Hit * 0.7f, Hit, Hit, Hit, Hit, Hit, Hit, Hit, Hit, Hit * 1.05f },
            shots.Select(v => v[1]), (a, b) => Math.Abs(a - b) < 0.01f);
        Assert.All(shots, v => Assert.Equal(v[0], v[1], 2));
        Assert.Equal(60f, P1.data.health, 2);
    }

    [Fact]
    public void LastStandHitsHarderBelowFortyFivePercent()
    {
        Fight(P0, "Last Stand");
        P0.data.health = 40f;
        // One frame lets the card see the new health: 40 of 100 is below 45 percent, so 99 damage;
        // at 50 it is plain again.
        FrameLoop.Step(Match.Frame);
        Assert.Equal(Hit * 1.8f, Shot(P0), 2);
        P0.data.health = 50f;
        FrameLoop.Step(Match.Frame);
        Assert.Equal(Hit, Shot(P0), 2);
    }

    [Fact]
    public void ZapFiresFastBulletsTrailedByAnArc()
    {
        Fight(P0, "Zap");
        var b = Volley(P0).Single();
        // 60.5 damage at 63 speed, carrying a mark; its arc is gone within half a second.
        Assert.Equal(Hit * 1.1f, b.damage, 2);
        Assert.Equal(Speed * 1.4f, SpeedOf(b), 2);
        Assert.NotNull(b.GetComponent<ZapMark>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ZapBolt>());
        Run(0.5f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ZapBolt>());
    }

    // ---------------------------------------------------------------- the pipeline rules

    [Fact]
    public void BulletsOfOneFrameAreOneVolleyWithOneRoll()
    {
        // View 1001's first clover roll is lucky and its second is not.
        Fight(P0, "Sneezing Fit", "Four-Leaf Clover");
        // 7.2 seconds arm the sneeze, so the next volley is five bullets.
        Run(7.2f);
        var sneeze = Volley(P0);
        Assert.Equal(5, sneeze.Count);
        // One clover roll covers all five: 55 x 0.3 x 2.2 = 36.3 each, and the next roll misses.
        Assert.All(sneeze, b => Assert.Equal(Hit * 0.3f * 2.2f, b.damage, 2));
        Assert.Equal(Hit, Shot(P0), 2);
    }

    [Fact]
    public void ASecondCopyStacksOnTheSameEffect()
    {
        Fight(P0, "Opening Rush", "Opening Rush");
        // The second copy adds to the same effect instead of adding a new one.
        lock (Log) { Assert.Single(Log, l => l.Contains("Effect added: MmOpeningRushEffect")); }
        // Two stacks scale 1.65, capped at 1.5: x(1 + 0.8 x 1.5).
        Assert.Equal(Hit * 2.2f, Shot(P0), 2);
    }

    [Fact]
    public void AModifierThatThrowsIsReportedAndTheOthersStillRun()
    {
        Fight(P0, "Opening Rush");
        // A modifier that always throws is hooked onto the pipeline before Collector is picked.
        P0.GetComponent<MmOpeningRushEffect>().PipelineOf.Modify += _ => throw new InvalidOperationException("boom");
        Match.Pick(P0, Card("Collector"));
        // 55 x 1.8 x 1.08 = 106.92: both other modifiers still apply, and the failure is logged.
        Assert.Equal(Hit * 1.8f * 1.08f, Shot(P0), 2);
        Assert.True(Logged("shot modifier failed: InvalidOperationException - boom"));
    }

    [Fact]
    public void BulletsTheGunDoesNotAnnounceAreFoundByTheAmmoScan()
    {
        Fight(P0, "Opening Rush", "Punch Card");
        // With the gun's projectile event cleared, the only way the bullets are found is the ammo
        // scan.
        Gun(P0).ShootPojectileAction = null;
        Magazine(P0, 10);
        FrameLoop.Step(Match.Frame);
        Assert.All(Shots(P0, 5), d => Assert.Equal(Hit * 1.8f, d, 2));
        // All five are still boosted, and the fifth volley's refund still leaves 10 - 5 + 1 = 6.
        Assert.Equal(6, Ammo(P0).currentAmmo);
    }
}
