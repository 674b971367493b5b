// The host's part, played over the stand-ins: loads the plugin as the loader does and plays a
// game between two players as the host game does. The tests drive the plugin through it too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MildMayhem;
using MildMayhem.Cards;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;

public sealed class Match
{
    public const float Frame = 1f / 60f;

    /// <summary>The loaded plugin; the loader makes it once per process.</summary>
    public static Plugin Plugin { get; private set; }

    public readonly Player[] Players;

    /// <summary>As BepInEx does: puts the plugin on a kept object, so Awake runs, then Start on the first frame.</summary>
    public static Plugin Load(string configDir)
    {
        if (Plugin != null) { return Plugin; }
        BepInEx.Paths.ConfigPath = configDir;
        var manager = new GameObject("BepInEx_Manager");
        UnityEngine.Object.DontDestroyOnLoad(manager);
        Plugin = manager.AddComponent<Plugin>();
        FrameLoop.Step(Frame);
        return Plugin;
    }

    /// <summary>Where the players start: standing on the floor, on opposite sides of the arena.</summary>
    public static readonly Vector3[] StartPoints = { OnFloor(-10f), OnFloor(10f) };

    private static Vector3 OnFloor(float x) =>
        new Vector3(x, Physics2D.Raycast(new Vector2(x, 0f), Vector2.down, 100f).point.y + PlayerVelocity.Feet, 0f);

    /// <summary>A new game: two players with distinct view ids at the start points, then GameStart.</summary>
    public Match()
    {
        PlayerManager.instance.Clear();
        FrameLoop.ClearScene();
        Players = new[]
        {
            PlayerManager.instance.CreatePlayer(0, StartPoints[0]),
            PlayerManager.instance.CreatePlayer(1, StartPoints[1]),
        };
        // As in the game, a frame passes with the new players before the game's hooks run.
        FrameLoop.Step(Frame);
        Hook("GameStart");
    }

    public static void Hook(string key) => FrameLoop.RunToEnd(GameModeManager.TriggerHook(key), Frame);

    /// <summary>The game's own cards and the plugin's, as the game's pool holds them.</summary>
    public static IEnumerable<CardInfo> Cards => UnboundLib.Utils.CardManager.activeCards;

    /// <summary>A card by its title or its class name, case and spaces ignored; null if unknown.</summary>
    public static CardInfo Find(string name)
    {
        string key = Key(name);
        return Cards.FirstOrDefault(c => Key(c.cardName) == key || c.GetComponent<CustomCard>() is CustomCard custom
            && (Key(custom.GetType().Name) == key || Key(custom.GetType().Name) == key + "card"));
    }

    private static string Key(string s) => new string(s.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

    /// <summary>The offer a player sees: five cards of the pool (CardChoice.spawnedCards, seeded by the player's view id
    /// and hand), with the given card among them, shown for a second while the player chooses.</summary>
    public static void Offer(Player player, CardInfo card = null)
    {
        var offer = CardChoice.instance;
        offer.Offer(5, new System.Random(player.data.view.ViewID * 31 + player.data.currentCards.Count));
        if (card != null && !offer.spawnedCards.Contains(card.gameObject)) { offer.spawnedCards[0] = card.gameObject; }
        FrameLoop.RunSeconds(1f, Frame);
    }

    /// <summary>The pick: the card on offer, its stats applied to the player and its OnAddCard called, then the offer
    /// cleared.</summary>
    public static void Pick(Player player, CardInfo card)
    {
        Offer(player, card);
        card.GetComponent<ApplyCardStats>().Pick(player);
        CardChoice.instance.Clear();
    }

    /// <summary>One round, started afresh: the last round's bullets gone, the players revived, standing still at their
    /// start points with their blocks ready. Then the pick phase, in which each player is shown an offer and takes the
    /// cards of its hand (a player with none takes nothing), and a battle of the given length.</summary>
    public void Round(IList<CardInfo>[] hands, float seconds)
    {
        foreach (var bullet in UnityEngine.Object.FindObjectsOfType<ProjectileHit>()) { UnityEngine.Object.Destroy(bullet.gameObject); }
        for (int i = 0; i < Players.Length; i++)
        {
            Players[i].GetComponent<HealthHandler>().Revive(true);
            Players[i].transform.position = StartPoints[i];
            Players[i].data.playerVel.velocity = Vector2.zero;
            Players[i].data.block.ResetCD(false);
        }
        Hook("PickStart");
        for (int i = 0; i < Players.Length; i++)
        {
            if (i >= hands.Length || hands[i].Count == 0) { Offer(Players[i]); CardChoice.instance.Clear(); }
            else { foreach (var card in hands[i]) { Pick(Players[i], card); } }
        }
        Hook("PickEnd");
        Hook("RoundStart");
        Hook("BattleStart");
        Battle(seconds);
        Hook("PointEnd");
        Hook("RoundEnd");
    }

    /// <summary>Seconds between two shots of each player in Battle; 0 holds fire.</summary>
    public float FireEvery = 0.5f;

    /// <summary>Frames of battle: each living player aims at the other and walks toward it until they are
    /// 1.5 units apart, fires every FireEvery seconds and blocks every 2 s from 0.25 s on. The point ends early, a second
    /// after only one player is left alive.</summary>
    public void Battle(float seconds) => FrameLoop.RunToEnd(Input(seconds), Frame, float.PositiveInfinity); // Input ends it

    /// <summary>The players' input, read inside each frame as the host reads it in Update: a bullet fired in a frame
    /// first moves in the next one, after the plugin's LateUpdate of its own frame.</summary>
    private IEnumerator Input(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds / Frame);
        int fire = Mathf.RoundToInt(FireEvery / Frame);
        int after = 0;
        for (int f = 1; f <= frames && after < 60; f++)
        {
            yield return null;
            if (Players.Count(p => !p.data.dead) < 2) { after++; }
            foreach (var p in Players)
            {
                if (p == null || p.data.dead) { continue; }
                Player other = Players.FirstOrDefault(o => o != p && o != null && !o.data.dead);
                if (other == null) { continue; }
                Vector3 to = other.transform.position - p.transform.position;
                p.data.aimDirection = to.normalized;
                // Walking is the player's input: it sets the velocity to walking speed, or to a stop once close,
                // unless a knock is faster.
                float walk = 6f * p.data.stats.movementSpeed;
                if (Mathf.Abs(p.data.playerVel.velocity.x) <= walk) { p.data.playerVel.velocity.x = Mathf.Abs(to.x) > 1.5f ? walk * (to.x < 0f ? -1f : 1f) : 0f; }
                if (fire > 0 && f % fire == 0) { p.GetComponentInChildren<Gun>().Attack(); }
                if (f % 120 == 15) { p.GetComponentInChildren<Block>(true).TryBlock(); }
            }
        }
    }

    public static string Describe(Player p)
    {
        var names = p.data.currentCards.Select(c => c.cardName);
        Gun gun = p.GetComponentInChildren<Gun>();
        return "player " + p.playerID + " (view " + p.data.view.ViewID + ") at " + p.transform.position + ": cards [" + string.Join(", ", names) + "], health "
            + p.data.health.ToString("0.0") + " / " + p.data.maxHealth.ToString("0.0") + (p.data.dead ? ", dead" : ", alive")
            + "\n  gun damage x" + gun.damage.ToString("0.00") + ", attack speed x" + gun.attackSpeed.ToString("0.00")
            + ", bullet speed x" + gun.projectileSpeed.ToString("0.00") + ", bullets " + gun.numberOfProjectiles
            + ", ammo " + p.GetComponentInChildren<GunAmmo>().maxAmmo + ", move speed x" + p.data.stats.movementSpeed.ToString("0.00")
            + ", jump x" + p.data.stats.jump.ToString("0.00") + ", gravity x" + p.data.stats.gravity.ToString("0.00")
            + ", block cooldown " + p.GetComponentInChildren<Block>(true).Cooldown().ToString("0.00") + " s"
            + "\n  reload time " + (gun.reloadTime + gun.reloadTimeAdd).ToString("0.00") + " s, knockback x" + gun.knockback.ToString("0.00")
            + ", bounces " + gun.reflects + ", life steal " + p.data.stats.lifeSteal.ToString("0.00") + ", extra jumps "
            + p.data.stats.numberOfJumps + ", extra blocks " + p.data.block.additionalBlocks + ", respawns " + p.data.stats.respawns;
    }
}
