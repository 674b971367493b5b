/*
 * Battle-timed cards are played through a two-player fight, advancing simulated time. Each test
 * checks when a strike, summon or buff appears, how much health it moves and when it leaves.
 * Health checks use 100 max health, so a percentage is also the number of points. The rules part
 * drives the network events and RPCs directly to check actor and argument handling, room routing
 * and owner-only effects.
 */
using System;
using System.Linq;
using System.Reflection;
using MildMayhem;
using MildMayhem.Effects;
using Photon.Pun;
using UnboundLib.Networking;
using UnityEngine;
using Xunit;

/// <summary>Cards that act on a battle timer, and the network events and RPCs that carry their results.</summary>
public class TimedCardTests : GameTest
{
    /// <summary>
    /// Counts the loaded, active objects of type T, which is how summons and effects are seen to
    /// appear and go away.
    /// </summary>
    static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

    static float Lost(Player p) => p.data.maxHealth - p.data.health;

    /// <summary>The loss is a whole number of hits of pct % of 100 max health.</summary>
    static void WholeHits(Player p, float pct)
    {
        // Dividing the loss by one hit's size must give a whole count of at least one; for example
        // a 32 point loss at pct 16 is n = 2 and passes, while 24 is n = 1.5 and fails.
        float n = Lost(p) / pct;
        Assert.True(n >= 1f && Math.Abs(n - Mathf.Round(n)) < 0.01f, "lost " + Lost(p) + " is not whole hits of " + pct);
    }

    /// <summary>
    /// The enemy must be untouched 0.2 s before interval + landsWithin and hit by pct 0.1 s after
    /// it; for Lightning Rod that is full health at 8.9 s and 72 at 9.2 s.
    /// </summary>
    [Theory]
    [InlineData("Lightning Rod", 8f, 1.1f, 28f)]
    [InlineData("Sun Beam", 10f, 1.6f, 30f)]
    [InlineData("Anvil Drop", 12f, 1.3f, 36f)]
    [InlineData("Cow From Above", 14f, 1.4f, 54f)]
    [InlineData("Ticking Time Bomb", 10f, 3.1f, 26f)]
    public void StrikeOnTheNearestEnemyLandsAfterItsDelay(string card, float interval, float landsWithin, float pct)
    {
        Fight(P0, card);
        Run(interval + landsWithin - 0.2f);
        Assert.Equal(100f, P1.data.health);
        Run(0.3f);
        Assert.Equal(100f - pct, P1.data.health, 1);
        Assert.Equal(100f, P0.data.health);
    }

    [Fact]
    public void SkyIsFallingDropsSevenMeteorsThatHurtTheEnemy()
    {
        Fight(P0, "The Sky Is Falling");
        Run(8.05f);
        Assert.Equal(7, Count<MeteorFx>());
        Run(2.5f);
        // The loss must reach at least 55 % of 22, that is 12.1 points.
        Assert.True(Lost(P1) >= 22f * 0.55f);
        Assert.Equal(100f, P0.data.health);
    }

    [Fact]
    public void HailstormDropsSixteenStones()
    {
        Fight(P0, "Hailstorm");
        Run(9.05f);
        Assert.Equal(16, Count<MeteorFx>());
        Run(2f);
        Assert.True(Lost(P1) >= 5f * 0.55f);
    }

    [Fact]
    public void ToxicRainHurtsAndPoisons()
    {
        Fight(P0, "Toxic Rain");
        Run(11.05f);
        Assert.Equal(12, Count<MeteorFx>());
        Run(1.2f);
        Assert.NotNull(P1.GetComponent<PoisonDot>());
        float h = P1.data.health;
        Assert.True(h < 100f);
        // A further drop a second later, with no new meteors counted, shows the poison keeps
        // ticking.
        Run(1f);
        Assert.True(P1.data.health < h);
    }

    [Fact]
    public void AirStrikeDropsSixBombsAcrossTheEnemy()
    {
        Fight(P0, "Air Strike");
        Run(12.05f);
        Assert.Equal(6, Count<MeteorFx>());
        Run(2f);
        Assert.True(Lost(P1) >= 11f * 0.55f);
    }

    [Fact]
    public void MeeseeksSummonedAtBattleStartShootsTheEnemy()
    {
        Fight(P0, "Mr. Meeseeks");
        // The actor exists straight after Fight, before any time has run.
        Assert.Equal(1, Count<MeeseeksActor>());
        Run(3f);
        WholeHits(P1, 16f);
        Match.Hook("PointEnd");
        // One frame step after PointEnd is enough for the actor to be gone.
        FrameLoop.Step();
        Assert.Equal(0, Count<MeeseeksActor>());
    }

    [Fact]
    public void OnlyClaudeRaisesStatsAtPickThenRollsSeededBuffsThatRevertAtTheirEnd()
    {
        Fight(P0, "Only Claude knows what's happening");
        Assert.Equal(500f, P0.data.maxHealth);
        Assert.Equal(4f, Gun(P0).damage);
        float[] S() => new[] { P0.data.stats.gravity, P0.data.stats.movementSpeed, Gun(P0).numberOfProjectiles, Gun(P0).attackSpeed, Gun(P0).damage };
        var before = S();
        // The buff of roll n: gravity -0.7, speed +1.2, +5 projectiles, attack speed x0.4, damage x2.5 or a heal.
        float[] Buffed(int tick)
        {
            // The first draw of the tick's generator is thrown away, so the buff comes from the
            // second draw; Next(6) picks one of six cases, and case 5 changes none of the five
            // tracked stats, matching the heal.
            var r = Rand.Make(1001 * 31337 + tick * 7727);
            r.NextDouble();
            // Each expectation starts from the pre-roll stats, since the previous roll has been
            // reverted.
            var e = (float[])before.Clone();
            switch (r.Next(6)) { case 0: e[0] -= 0.7f; break; case 1: e[1] += 1.2f; break; case 2: e[2] += 5; break; case 3: e[3] *= 0.4f; break; case 4: e[4] *= 2.5f; break; }
            return e;
        }
        // A roll lasts 4 s; the next one follows at once, on the reverted stats.
        Run(3.6f);
        // All five stats must match to four decimal places.
        Assert.All(Buffed(1).Zip(S()), v => Assert.Equal(v.First, v.Second, 4));
        Run(4f);
        Assert.All(Buffed(2).Zip(S()), v => Assert.Equal(v.First, v.Second, 4));
    }

    [Fact]
    public void PocketWatchClearsTheBlockCooldownEverySixSeconds()
    {
        Fight(P0, "Pocket Watch");
        Run(3f);
        // The block is used at 3 s, so it is still on cooldown at 5.8 s and cleared by 6.2 s.
        Assert.True(Block(P0).TryBlock());
        Run(2.8f);
        Assert.True(Block(P0).IsOnCD());
        Run(0.4f);
        Assert.False(Block(P0).IsOnCD());
    }

    [Fact]
    public void SentryGunTurretShootsTheEnemyInRange()
    {
        Fight(P0, "Sentry Gun");
        // The enemy is placed at x = 0, within the turret's range.
        Place(P1, 0f);
        Run(12.05f);
        Assert.Equal(1, Count<MmSentry>());
        Run(2f);
        WholeHits(P1, 3.5f);
        // At 21.05 s the turret has been removed.
        Run(7f);
        Assert.Equal(0, Count<MmSentry>());
    }

    [Fact]
    public void FireOrbitBurnsAnEnemyItTouches()
    {
        Fight(P0, "Fire Orbit");
        // The enemy is placed at x = -7.7, where the orbit touches it.
        Place(P1, -7.7f);
        Run(11.05f);
        Assert.Equal(1, Count<MmOrbit>());
        Run(2f);
        WholeHits(P1, 7f);
    }

    [Fact]
    public void VampireBatBitesTheEnemyAndHealsTheOwner()
    {
        Fight(P0, "Vampire Bat");
        P0.data.health = 50f;
        Run(13f);
        // In 13 s the enemy loses 6 points while the owner, set to 50 beforehand, gains 24.
        Assert.Equal(94f, P1.data.health, 1);
        Assert.Equal(74f, P0.data.health, 1);
    }

    [Fact]
    public void MedicDropCrateHealsTheOwnerWhoReachesIt()
    {
        Fight(P0, "Medic Drop");
        P0.data.health = 50f;
        Run(12.05f);
        var crate = UnityEngine.Object.FindObjectsOfType<MmCrate>().Single();
        Run(4f);   // lands and rests on the floor while its owner is away
        // The crate must rest between 0.75 below and 0.1 above the first start point's height.
        Assert.InRange(crate.transform.position.y - Match.StartPoints[0].y, -0.75f, 0.1f);
        // The owner's health is unchanged while away from the crate.
        Assert.Equal(50f, P0.data.health);
        Place(P0, crate.transform.position.x);
        // One frame after the owner stands at the crate's x, they gain 25 health and the crate is
        // removed.
        FrameLoop.Step(Match.Frame);
        Assert.Equal(75f, P0.data.health, 1);
        Assert.Equal(0, Count<MmCrate>());
    }

    [Fact]
    public void JustMonikaDeletesEnemyBulletsAndHurtsTheEnemy()
    {
        Fight(P0, "Just Monika");
        Run(9.8f);
        // A bullet fired at 9.8 s must be gone within 0.5 s, without hurting the owner, and the
        // enemy loses 9.
        Fire(P1);
        Assert.Equal(1, Count<ProjectileHit>());
        Run(0.5f);
        Assert.Equal(0, Count<ProjectileHit>());
        Assert.Equal(100f, P0.data.health);
        Assert.Equal(91f, P1.data.health, 1);
    }

    [Fact]
    public void FreddyCreepsUpOnTheEnemyAndScaresIt()
    {
        Fight(P0, "Freddy");
        Run(14.05f);
        Assert.Equal(1, Count<MmFreddy>());
        // Freddy appears at 14.05 s and is gone 4 s later, having cost the enemy 30 health.
        Run(4f);
        Assert.Equal(0, Count<MmFreddy>());
        Assert.Equal(70f, P1.data.health, 1);
    }

    [Fact]
    public void HatsuneMikuConcertSpeedsTheOwnerAndFiresNotes()
    {
        Fight(P0, "Hatsune Miku");
        Run(12.05f);
        Assert.Equal(1, Count<MmMiku>());
        // The owner's speed is 1.25 during the concert and back to 1 once Miku is removed.
        Assert.Equal(1.25f, P0.data.stats.movementSpeed, 3);
        Run(7f);
        Assert.Equal(0, Count<MmMiku>());
        Assert.Equal(1f, P0.data.stats.movementSpeed, 3);
        WholeHits(P1, 4f);
        // At least 40 lost in hits of 4 means ten or more notes landed.
        Assert.True(Lost(P1) >= 40f);
    }

    // ------------------------------------------------------------------ rules

    [Fact]
    public void TimerCountsOnlyInBattleWhileAliveAndOnlyTheOwnerFires()
    {
        Fight(P0, "Sun Beam");
        // Sun Beam's interval is 10 s; the 6 s between PointEnd and BattleStart must not count
        // toward it.
        Run(5f);
        Match.Hook("PointEnd");
        Run(6f);
        Match.Hook("BattleStart");
        P0.data.view.IsMine = false;
        // While P0 is not the owner, no strike may appear even as time goes on.
        Run(5.2f);
        Assert.Equal(0, Count<StrikeFx>());
        P0.data.view.IsMine = true;
        Run(10f);
        Assert.Equal(1, Count<StrikeFx>());
        P0.data.dead = true;
        Run(12f);
        // After P0 dies no further strike lands, so the enemy has taken only the one 30 point hit.
        Assert.Equal(70f, P1.data.health, 1);
    }

    [Fact]
    public void CardActionsNeedAnActorAndTheirNumbers()
    {
        // The first four events each lack something: no actor, too few numbers, an unknown action
        // 99. Only the last Sentry, with two numbers, may spawn anything.
        Net.Event(Net.EvCard, null, null, CardActions.Orbit, "");
        Net.Event(Net.EvCard, P0, null, CardActions.Sentry, "1");
        Net.Event(Net.EvCard, P0, null, CardActions.Crate, "0");
        Net.Event(Net.EvCard, P0, null, 99, "1,2,3");
        Net.Event(Net.EvCard, P0, null, CardActions.Sentry, Net.Join(-10f, 0.3f));
        FrameLoop.Step();
        Assert.Equal(0, Count<MmOrbit>() + Count<MmCrate>());
        Assert.Equal(1, Count<MmSentry>());
    }

    [Fact]
    public void EventSentInARoomReachesItsHandlerThroughTheRpc()
    {
        PhotonNetwork.InRoom = true;
        // With InRoom set, the event goes through the RPC path and must still reach its handler.
        Net.Event(Net.EvStrike, P0, P1, 0, "2,0,0");
        Assert.Equal(1, Count<StrikeFx>());
        Run(1.6f);
        // The strike lands within 1.6 s for 30 damage, and the failure message must not be logged.
        Assert.Equal(70f, P1.data.health, 1);
        Assert.False(Logged("net event failed"));
    }

    [Fact]
    public void DamageHealAndKnockRequestsReachTheNamedPlayer()
    {
        PhotonNetwork.InRoom = true;
        // 1002 names P1, as the checks on P1 and the untouched P0 show: 30 damage takes it to 70,
        // the heal of 20 to 90, the knock sets its x velocity to 5.
        NetworkingManager.RPC(typeof(Net), nameof(Net.RpcDamage), 1002, 0f, 30f, 10f, 0f, 1001, true);
        Assert.Equal(70f, P1.data.health, 1);
        NetworkingManager.RPC(typeof(Net), nameof(Net.RpcHeal), 1002, 20f);
        Assert.Equal(90f, P1.data.health, 1);
        NetworkingManager.RPC(typeof(Net), nameof(Net.RpcKnock), 1002, 5f, 0f, -1);
        Assert.Equal(5f, GameApi.VelocityOf(P1).x, 2);
        Assert.Equal(100f, P0.data.health);
        Assert.Equal(Vector2.zero, GameApi.VelocityOf(P0));
        // Damage and knock are applied only by the named player's owner.
        P1.data.view.IsMine = false;
        NetworkingManager.RPC(typeof(Net), nameof(Net.RpcDamage), 1002, 0f, 30f, 10f, 0f, 1001, true);
        NetworkingManager.RPC(typeof(Net), nameof(Net.RpcKnock), 1002, 5f, 0f, -1);
        // Health stays at 90 and velocity at 5 from the earlier calls, so neither request changed
        // anything.
        Assert.Equal(90f, P1.data.health, 1);
        Assert.Equal(5f, GameApi.VelocityOf(P1).x, 2);
    }
}
