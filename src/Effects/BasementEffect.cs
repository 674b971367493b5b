/*
 * Keeps a player's fly swarm alive across battle phases. It spawns Count FlyActors at battle
 * start, or on the first Tick that finds a battle running, and tears them down on battle end,
 * round reset and End. Each fly reports its own removal through Died, which queues a respawn six
 * seconds later unless Clear is the one removing it. The summoned flag tells Tick and
 * StacksChanged whether a swarm already exists for the current battle.
 */
using System.Collections.Generic;
using UnityEngine;
using MildMayhem.Visuals;

namespace MildMayhem.Effects
{
    /// <summary>The Basement. A swarm of attack-flies that eat bullets and bite.</summary>
    public sealed class BasementEffect : MayhemEffect
    {
        private readonly List<FlyActor> flies = new List<FlyActor>();
        private readonly List<float> respawn = new List<float>();
        private bool summoned;
        private bool clearing;

        private int Count
        {
            // Two more flies per extra stack plus swarm synergy, capped at 10: one stack and no
            // synergy gives 4, three stacks give 8, and four stacks already reach 10 before
            // synergy.
            get { return Mathf.Min(4 + 2 * (Stacks - 1) + Synergy.Extra(Owner, Theme.Swarm), 10); }
        }

        protected override void StacksChanged()
        {
            // Rebuilding only when a swarm exists keeps stack changes outside battle from spawning
            // flies; Summon clears first, so the swarm is replaced at the new Count rather than
            // added to.
            if (summoned && BattleActive) Summon();
        }

        protected override void OnBattleStart() { Summon(); }

        protected override void OnBattleEnd()
        {
            Clear();
            // Resetting the flag lets the next battle's Tick or OnBattleStart summon a fresh
            // swarm.
            summoned = false;
        }

        protected override void OnRoundReset()
        {
            Clear();
            summoned = false;
        }

        protected override void End() { Clear(); }

        protected override void Tick()
        {
            if (Dead) return;
            if (!summoned && BattleActive) { Summon(); return; }

            // Walks backwards so RemoveAt does not skip entries; each due time becomes one fly
            // whose index is the current list size.
            for (int i = respawn.Count - 1; i >= 0; i--)
            {
                if (Time.time < respawn[i]) continue;
                respawn.RemoveAt(i);
                flies.Add(FlyActor.Create(Owner, Pipeline, this, flies.Count, Count));
            }
        }

        private void Summon()
        {
            Clear();
            if (Dead) return;

            summoned = true;
            for (int i = 0; i < Count; i++)
                flies.Add(FlyActor.Create(Owner, Pipeline, this, i, Count));

            Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "BZZZ",
                new Color(0.7f, 0.5f, 0.4f));
            Sfx.Cue("the_basement", Owner.transform.position, 0.5f, 1f);
        }

        public void Died(FlyActor f)
        {
            flies.Remove(f);
            // Clear raises clearing before dismissing, so flies it removes queue no respawn, while
            // a fly lost in combat returns six seconds later.
            if (!clearing) respawn.Add(Time.time + 6f);
        }

        private void Clear()
        {
            clearing = true;
            // A copy is iterated because each Dismiss calls Died, which removes from flies during
            // the loop.
            foreach (var f in flies.ToArray()) if (f != null) f.Dismiss(false);
            flies.Clear();
            respawn.Clear();
            clearing = false;
        }
    }
}
