// Plays one game with the plugin loaded: the cards before "vs" go to player 0, those after to player 1.
//   dotnet run --project examples/Match -- "Coin Flip" "Sneezing Fit" vs Brimstone [--rounds N] [--seconds S] [--fire-every S]
//       [--toggle NAME] [--online]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnboundLib.GameModes;
using MenuToggle = UnboundLib.Utils.UI.Toggle;

int rounds = 3;
float seconds = 10f;
float fireEvery = 0.5f;
string toggle = null;
bool online = false;
var hands = new[] { new List<string>(), new List<string>() };
int side = 0;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--rounds" && i + 1 < args.Length) { rounds = (int)Number(args[++i], true); }
    else if (args[i] == "--seconds" && i + 1 < args.Length) { seconds = Number(args[++i], false); }
    else if (args[i] == "--fire-every" && i + 1 < args.Length) { fireEvery = Number(args[++i], false); }
    else if (args[i] == "--toggle" && i + 1 < args.Length) { toggle = args[++i]; }
    else if (args[i] == "--online") { online = true; }
    else if (args[i].Equals("vs", StringComparison.OrdinalIgnoreCase)) { side = 1; }
    else { hands[side].Add(args[i]); }
}

Match.Load(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config"));

var picks = new[] { new List<CardInfo>(), new List<CardInfo>() };
var unknown = new List<string>();
for (int s = 0; s < 2; s++)
{
    foreach (var name in hands[s])
    {
        var card = Match.Find(name);
        if (card == null) { unknown.Add(name); } else { picks[s].Add(card); }
    }
}
if (unknown.Count > 0)
{
    Console.Error.WriteLine("unknown card: " + string.Join(", ", unknown));
    Console.Error.WriteLine("known cards: " + string.Join(", ", Match.Cards.Select(c => c.cardName).OrderBy(n => n)));
    return 1;
}

if (toggle != null)
{
    // As the host's mod options screen does: the menu the plugin registered opened, the named toggle clicked.
    var menu = UnboundLib.Unbound.BuildMenu(UnboundLib.Unbound.Menus.Single().name);
    var toggles = menu.GetComponentsInChildren<MenuToggle>();
    var chosen = toggles.FirstOrDefault(t => t.text.Equals(toggle, StringComparison.OrdinalIgnoreCase));
    if (chosen == null)
    {
        Console.Error.WriteLine("no such toggle: " + toggle);
        Console.Error.WriteLine("toggles: " + string.Join(", ", toggles.Select(t => t.text)));
        return 1;
    }
    foreach (var text in menu.GetComponentsInChildren<TextMeshProUGUI>()) { Console.WriteLine(text.text); }
    PrintToggles();
    Console.WriteLine("click: " + chosen.text);
    chosen.Set(!chosen.isOn);
    PrintToggles();

    void PrintToggles()
    {
        foreach (var t in toggles) { Console.WriteLine("  [" + (t.isOn ? "x" : " ") + "] " + t.text); }
    }
}

// Online: the game is played in a room of this one client, so the plugin's network calls go through the RPCs.
Photon.Pun.PhotonNetwork.InRoom = online;
var match = new Match { FireEvery = fireEvery };
int round = 0;
// Where the players stand when each round's battle begins, printed from a hook of the host's own.
GameModeManager.AddHook("RoundStart", _ =>
{
    Console.WriteLine("--- round " + ++round + " starts: " + string.Join(", ", match.Players.Select(p => "player " + p.playerID + " at " + p.transform.position)));
    return null;
});
for (int r = 1; r <= rounds; r++)
{
    // The cards are picked in the first round; later rounds pick nothing more.
    match.Round(r == 1 ? picks : new[] { new List<CardInfo>(), new List<CardInfo>() }, seconds);
    Console.WriteLine("--- after round " + r);
    foreach (var p in match.Players) { Console.WriteLine(Match.Describe(p)); }
}
return 0;

// A number as written in the command: digits with a point for a fraction; anything else ends the example.
static float Number(string text, bool whole)
{
    if (float.TryParse(text, whole ? NumberStyles.Integer : NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) { return value; }
    Console.Error.WriteLine("not a " + (whole ? "whole number" : "number") + ": " + text);
    Environment.Exit(1);
    return 0f;
}
