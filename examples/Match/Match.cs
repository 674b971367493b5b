// The host's part, played over the stand-ins: loads the plugin as the loader does and plays a
// game between two players as the host game does. The tests drive the plugin through it too.
using System;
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

    /// <summary>A new game: two players with distinct view ids on opposite sides of the arena, then GameStart.</summary>
    public Match()
    {
        PlayerManager.instance.Clear();
        FrameLoop.ClearScene();
        Players = new[]
        {
            PlayerManager.instance.CreatePlayer(0, new Vector3(-10f, 0f, 0f)),
            PlayerManager.instance.CreatePlayer(1, new Vector3(10f, 0f, 0f)),
        };
        // As in the game, a frame passes with the new players before the game's hooks run.
        FrameLoop.Step(Frame);
        Hook("GameStart");
    }

    public static void Hook(string key) => FrameLoop.RunToEnd(GameModeManager.TriggerHook(key), Frame);

    /// <summary>The plugin's cards, as the game's pool holds them.</summary>
    public static IEnumerable<CardInfo> Cards => UnboundLib.Utils.CardManager.activeCards;

    /// <summary>A card by its title or its class name, case and spaces ignored; null if unknown.</summary>
    public static CardInfo Find(string name)
    {
        string key = Key(name);
        return Cards.FirstOrDefault(c => Key(c.cardName) == key || Key(c.GetComponent<CustomCard>().GetType().Name) == key
            || Key(c.GetComponent<CustomCard>().GetType().Name) == key + "card");
    }

    private static string Key(string s) => new string(s.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

    /// <summary>The pick: the card on offer among others (CardChoice.spawnedCards, seeded by the player's view id and hand),
    /// its stats applied to the player and its OnAddCard called, then the offer cleared.</summary>
    public static void Pick(Player player, CardInfo card)
    {
        var offer = CardChoice.instance;
        offer.Offer(5, new System.Random(player.data.view.ViewID * 31 + player.data.currentCards.Count));
        if (!offer.spawnedCards.Contains(card.gameObject)) { offer.spawnedCards[0] = card.gameObject; }
        card.GetComponent<ApplyCardStats>().Pick(player);
        offer.Clear();
    }

    /// <summary>One round: the pick phase with the given hands, then a battle of the given length.</summary>
    public void Round(IList<CardInfo>[] hands, float seconds)
    {
        foreach (var p in Players) { p.GetComponent<HealthHandler>().Revive(true); }
        Hook("PickStart");
        for (int i = 0; i < Players.Length && i < hands.Length; i++)
        {
            foreach (var card in hands[i]) { Pick(Players[i], card); }
        }
        Hook("PickEnd");
        Hook("RoundStart");
        Hook("BattleStart");
        Battle(seconds);
        Hook("PointEnd");
        Hook("RoundEnd");
    }

    /// <summary>Frames of battle: each living player aims at the other, fires every 0.5 s and blocks every 2 s.
    /// The point ends early when only one player is left alive.</summary>
    public void Battle(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds / Frame);
        for (int f = 1; f <= frames && Players.Count(p => !p.data.dead) > 1; f++)
        {
            foreach (var p in Players)
            {
                if (p == null || p.data.dead) { continue; }
                Player other = Players.FirstOrDefault(o => o != p && o != null && !o.data.dead);
                if (other == null) { continue; }
                p.data.aimDirection = (other.transform.position - p.transform.position).normalized;
                if (f % 30 == 0) { p.GetComponentInChildren<Gun>().Attack(); }
                if (f % 120 == 60) { p.GetComponentInChildren<Block>(true).TryBlock(); }
            }
            FrameLoop.Step(Frame);
        }
    }

    public static string Describe(Player p)
    {
        var names = p.data.currentCards.Select(c => c.cardName);
        return "player " + p.playerID + " (view " + p.data.view.ViewID + "): cards [" + string.Join(", ", names) + "], health "
            + p.data.health.ToString("0.0") + " / " + p.data.maxHealth.ToString("0.0") + (p.data.dead ? ", dead" : ", alive");
    }
}
