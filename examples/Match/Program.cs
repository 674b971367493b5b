// Plays one game with the plugin loaded: the cards before "vs" go to player 0, those after to player 1.
//   dotnet run --project examples/Match -- "Coin Flip" "Sneezing Fit" vs Brimstone [--rounds N] [--seconds S] [--fire-every S]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

int rounds = 3;
float seconds = 10f;
float fireEvery = 0.5f;
var hands = new[] { new List<string>(), new List<string>() };
int side = 0;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--rounds" && i + 1 < args.Length) { rounds = int.Parse(args[++i]); }
    else if (args[i] == "--seconds" && i + 1 < args.Length) { seconds = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); }
    else if (args[i] == "--fire-every" && i + 1 < args.Length) { fireEvery = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); }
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

var match = new Match { FireEvery = fireEvery };
for (int r = 1; r <= rounds; r++)
{
    // The cards are picked in the first round; later rounds pick nothing more.
    match.Round(r == 1 ? picks : new[] { new List<CardInfo>(), new List<CardInfo>() }, seconds);
    Console.WriteLine("--- after round " + r);
    foreach (var p in match.Players) { Console.WriteLine(Match.Describe(p)); }
}
return 0;
