using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class MeeseeksEffect : MayhemEffect
{
    private readonly List<MeeseeksActor> actors = new();
    private bool summoned;

    protected override void Begin() => Pipeline.AfterVolley += OnVolley;

    protected override void End()
    {
        Clear();
        if (Pipeline != null) Pipeline.AfterVolley -= OnVolley;
    }

    protected override void OnBattleStart() => Summon();
    protected override void OnBattleEnd() { Clear(); summoned = false; }
    protected override void OnRoundReset() { Clear(); summoned = false; }

    private void OnVolley()
    {
        // This is a fallback summon on the first volley if nothing was summoned since the last
        // battle end or reset.
        if (!summoned && !Dead) Summon();
    }

    private void Summon()
    {
        // Clearing first means a repeated summon never leaves older actors alive.
        Clear();
        if (Dead) return;
        summoned = true;
        // There is one actor per stack, at most 4.
        var n = Mathf.Min(Stacks, 4);
        for (var i = 0; i < n; i++) actors.Add(MeeseeksActor.Create(Owner, Data, i));
    }

    private void Clear()
    {
        // Entries may already be destroyed, so null ones are skipped.
        foreach (var a in actors) if (a != null) a.Dismiss(false);
        actors.Clear();
    }
}
