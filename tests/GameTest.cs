using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new game, played by the example's host part over the plugin that the loader
/// made once for the whole run, as in the game.
/// </summary>
public abstract class GameTest
{
    public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "mildmayhem-tests-" + Environment.ProcessId, "config");
    protected static readonly List<string> Log = new List<string>();

    static GameTest()
    {
        ManualLogSource.Logged += line => { lock (Log) { Log.Add(line); } };
        Match.Load(ConfigDir);
    }

    protected readonly Match Game;
    protected Player P0 => Game.Players[0];
    protected Player P1 => Game.Players[1];

    protected GameTest()
    {
        Photon.Pun.PhotonNetwork.InRoom = false;
        Game = new Match();
        lock (Log) { Log.Clear(); }
    }

    /// <summary>The pick of one or more cards by their titles, then PickEnd, RoundStart and BattleStart.</summary>
    protected void Fight(Player p, params string[] cards)
    {
        Match.Hook("PickStart");
        foreach (var c in cards) { Match.Pick(p, Card(c)); }
        Match.Hook("PickEnd");
        Match.Hook("RoundStart");
        Match.Hook("BattleStart");
    }

    protected static CardInfo Card(string name) => Match.Find(name) ?? throw new ArgumentException("no card " + name);

    protected static void Run(float seconds) => FrameLoop.RunSeconds(seconds, Match.Frame);

    /// <summary>A frame in which p aims, at the other player unless told where, and fires once, inside the frame as the
    /// example's input does.</summary>
    protected void Fire(Player p, Vector3? aim = null) => FrameLoop.RunToEnd(Shot(p, aim), Match.Frame);

    private IEnumerator Shot(Player p, Vector3? aim)
    {
        yield return null;
        Player other = p == P0 ? P1 : P0;
        p.data.aimDirection = aim ?? (other.transform.position - p.transform.position).normalized;
        Gun(p).Attack();
    }

    /// <summary>Puts p at x, standing on the floor, or that far above it.</summary>
    protected static void Place(Player p, float x, float up = 0f) => p.transform.position = new Vector3(x, Match.StartPoints[0].y + up, 0f);

    protected static Gun Gun(Player p) => p.GetComponentInChildren<Gun>();
    protected static GunAmmo Ammo(Player p) => p.GetComponentInChildren<GunAmmo>();
    protected static Block Block(Player p) => p.GetComponentInChildren<Block>(true);

    protected static bool Logged(string part) { lock (Log) { return Log.Any(l => l.Contains(part)); } }
}
