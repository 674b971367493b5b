/*
 * Block-triggered and timed combat effects. Each MayhemEffect subclass either hooks
 * Block.BlockAction in Begin and unhooks it in End, or polls in Tick. Each gates firing with a
 * ready timestamp or timer that OnRoundReset zeroes, so the first trigger of a round is never
 * blocked. Text pops, sounds and most particles play wherever the code runs, while healing, damage
 * and target choice are gated by GameApi.IsMine or GameApi.IsOwner. The campfire and bomb
 * behaviour live in MonoBehaviours spawned through Vfx.Spawn; their Update wraps Step in a
 * try/catch that reports the error and destroys the object, so one failure cannot repeat every
 * frame.
 */
using System;
using System.Collections.Generic;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects;

// Campfire — on a block (12 s cooldown) lights a bonfire 0.7 units below the player
// for 8 s. Every 1 s, allies within 3.5 units heal 5% max HP (scaled by the Guard
// theme) and enemies take 4% damage (scaled by the Fire theme, 1.5x with the lighter).
public sealed class CampfireFx : MonoBehaviour
{
    private Player owner;
    /// <summary>
    /// age counts seconds alive, and tick and flame count down to the next pulse and the next flame
    /// particle; both start at 0, so the first pulse and particle come on the first Step.
    /// </summary>
    private float age, tick, flame;
    private const float Life = 8f, Radius = 3.5f;

    public static void Create(Player owner, Vector3 pos)
    {
        var go = Vfx.Spawn(pos, Kind.Campfire, Color.white, 2f, 240);
        // owner is set right after AddComponent, before Update first runs, so Step always sees it.
        go.AddComponent<CampfireFx>().owner = owner;
        Vfx.Burst(pos, Kind.Flame, Color.white, 6, 5f, 0.5f, 1.2f, -2f);
        Sfx.Cue("campfire", pos, 0.5f, 0.9f);
    }

    private void Update()
    {
        try { Step(); }
        catch (Exception e) { Guard.Report("campfire", e); Destroy(gameObject); }
    }

    private void Step()
    {
        var dt = Time.deltaTime;
        age += dt;
        var at = transform.position;
        if (age >= Life) { Vfx.Burst(at, Kind.Puff, new Color(0.5f, 0.5f, 0.5f, 0.7f), 6, 2f, 0.8f, 1.4f, -1f); Destroy(gameObject); return; }

        flame -= dt;
        if (flame <= 0f)
        {
            // One flame particle every 0.08 s, about 12 per second.
            flame = 0.08f;
            Vfx.Burst(at + new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), 0.5f, 0f), Kind.Flame, Color.white, 1, 1.2f, 0.5f, 0.9f, -4f);
        }
        tick -= dt;
        if (tick > 0f) return;
        // tick is reset to 1 rather than topped up, so a long frame (dt 1.3) yields one pulse, not
        // a catch-up burst.
        tick = 1f;
        Vfx.Ring(at, new Color(1f, 0.6f, 0.2f, 0.6f), 7f, 0.4f);
        foreach (var p in GameApi.Players())
        {
            if (p == null || !GameApi.IsAlive(p)) continue;
            // Distance is measured in 2D, so depth offsets never put a player out of range.
            var off = (Vector2)p.transform.position - (Vector2)at;
            if (off.magnitude > Radius) continue;
            // The owner counts as an ally, so the fire heals its own owner too.
            if (p == owner || GameApi.SameTeam(owner, p))
            {
                // Heal is applied only on the owner's machine while the star burst shows
                // everywhere; with a Guard multiplier of 1.2 the heal is 6% per second.
                if (GameApi.IsMine(owner)) GameApi.HealPct(p, 5f * Synergy.Mult(owner, Theme.Guard));
                Vfx.Burst(p.transform.position, Kind.Star, new Color(0.5f, 1f, 0.5f), 3, 3f, 0.6f, 0.5f, -2f);
            }
            else if (GameApi.IsMine(owner))
            {
                // Worked case: Fire multiplier 1.2 with the lighter gives 4 × 1.2 × 1.5 = 7.2% per
                // pulse; off is passed as the push direction from fire to victim.
                GameApi.DamagePct(p, 4f * Synergy.Mult(owner, Theme.Fire) * (Synergy.Has(owner, "lighter") ? 1.5f : 1f), off, owner);
                Vfx.Burst(p.transform.position, Kind.Flame, Color.white, 3, 3f, 0.5f, 0.8f, -2f);
            }
        }
    }
}

public sealed class CampfireEffect : MayhemEffect
{
    private const float Cooldown = 12f;
    private Action<BlockTrigger.BlockTriggerType> handler;
    private float ready;

    protected override void Begin()
    {
        // The delegate is kept in a field so End can remove this exact instance; the trigger type
        // is ignored.
        handler = delegate (BlockTrigger.BlockTriggerType t) { Light(); };
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        // Null checks let End run harmlessly if Begin never subscribed or Block is gone.
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset() => ready = 0f;

    private void Light()
    {
        // A block during cooldown is ignored and does not extend the cooldown.
        if (Dead || Time.time < ready) return;
        ready = Time.time + Cooldown;
        var at = Owner.transform.position + Vector3.down * 0.7f;
        // Light has no ownership check; CampfireFx gates its own heal and damage with IsMine.
        CampfireFx.Create(Owner, at);
        Fx.Pop(at + Vector3.up * 2.2f, "WARM...", new Color(1f, 0.7f, 0.3f));
        Sfx.Cue("campfire", Owner.transform.position, 0.5f, 1f);
    }
}

// Time Bomb — every 10 s (faster with more stacks) the owner sends event 3 against
// the nearest enemy. A bomb rides its target with a pulsing fuse countdown; if the
// target dies it stays at the last position, then blasts once, scaled by the
// Explosive theme.
public sealed class BombFx : MonoBehaviour
{
    private Player owner, target;
    private float age, fuse;
    private Vector3 lastPos;
    /// <summary>
    /// -1 never equals a positive countdown, so the first whole second always pops.
    /// </summary>
    private int shown = -1;
    private SpriteRenderer sr;
    /// <summary>
    /// Destroy takes effect at frame end, so done stops Step from exploding again in the meantime.
    /// </summary>
    private bool done;

    public static void Attach(Player owner, Player target, float fuse)
    {
        var go = Vfx.Spawn(target.transform.position + Vector3.up * 2.2f, Kind.Bomb, Color.white, 1.5f, 340);
        var fx = go.AddComponent<BombFx>();
        fx.owner = owner; fx.target = target; fx.fuse = fuse;
        fx.lastPos = target.transform.position;
        fx.sr = go.GetComponent<SpriteRenderer>();
        Sfx.Cue("ticking_time_bomb", go.transform.position, 0.5f, 0.7f);
    }

    private void Update()
    {
        if (done) return;
        try { Step(); } catch (Exception e) { Guard.Report("bomb", e); Destroy(gameObject); }
    }

    private void Step()
    {
        age += Time.deltaTime;
        // Once the target is dead or null, lastPos freezes and the bomb hovers where the target
        // last was.
        if (target != null && GameApi.IsAlive(target)) lastPos = target.transform.position;
        transform.position = lastPos + Vector3.up * 2.2f;
        var left = fuse - age;
        // The pulse speeds up with age, and scale swings between 0.64 and 0.86.
        var pulse = 0.75f * (1f + 0.15f * Mathf.Sin(age * (6f + 10f * age)));
        transform.localScale = new Vector3(pulse, pulse, 1f);
        var u = Mathf.Clamp01(age / fuse);
        sr.color = Color.Lerp(Color.white, new Color(1f, 0.45f, 0.4f), u);
        // Worked case: fuse 3, age 0.2 gives left 2.8 and n 3, so "3" pops; n > 0 suppresses a "0"
        // pop, and pitch rises from 0.9 to 1.3 as u grows.
        var n = Mathf.CeilToInt(left);
        if (n != shown && n > 0)
        {
            shown = n;
            Fx.Pop(transform.position + Vector3.up * 0.9f, n.ToString(), new Color(1f, 0.4f, 0.35f));
            Sfx.Cue("ticking_time_bomb", transform.position, 0.4f, 0.9f + 0.4f * u);
        }
        if (left <= 0f) Explode();
    }

    private void Explode()
    {
        done = true;
        var at = lastPos;
        Vfx.Explosion(at, 4.2f, 1.3f, true);
        Fx.Pop(at + Vector3.up * 2f, "BOOM!", new Color(1f, 0.6f, 0.3f));
        var th = Synergy.Mult(owner, Theme.Explosive);
        // Radius grows with the square root of th and damage linearly: th 1.44 gives radius 5.04
        // and damage 37.44.
        Combat.Blast(owner, at, 4.2f * Mathf.Sqrt(th), 26f * th, 8f, 0.7f, target);
        Destroy(gameObject);
    }
}

public sealed class TimeBombEffect : MayhemEffect
{
    private float timer;
    /// <summary>
    /// Stacks 1 gives Rate 1 (every 10 s); Stacks 3 gives 1.7 (about every 5.9 s).
    /// </summary>
    protected override float Rate => 1f + 0.35f * (Stacks - 1);

    protected override void OnRoundReset() => timer = 0f;

    protected override void Tick()
    {
        if (Dead || !BattleActive) return;
        // The timer only advances while alive in an active battle; otherwise it pauses and does
        // not reset.
        timer += Time.deltaTime;
        if (timer < 10f / Rate) return;
        // Reset happens before the owner check, so non-owners keep the same cadence but send
        // nothing.
        timer = 0f;
        if (!GameApi.IsOwner(Data)) return;
        var target = GameApi.NearestEnemy(Owner, Owner.transform.position);
        // With no enemy found, this cycle is lost and the next try waits a full interval.
        if (target != null) Net.Event(Net.EvBomb, Owner, target, 0, "3");
    }
}

// Storm Caller — on a block (7 s cooldown) the owner launches up to 3 lightning
// strikes at the nearest enemy, spaced 2.6 apart on alternating sides.
public sealed class StormCallerEffect : MayhemEffect
{
    private const float Cooldown = 7f;

    private System.Action<BlockTrigger.BlockTriggerType> handler;
    private float ready;

    protected override void Begin()
    {
        handler = delegate (BlockTrigger.BlockTriggerType t) { Call(); };
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset() => ready = 0f;

    private void Call()
    {
        if (Dead || Time.time < ready) return;
        ready = Time.time + Cooldown;
        Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "STORM!", new Color(0.7f, 0.85f, 1f));
        Sfx.Cue("storm_caller", Owner.transform.position, 0.35f, 1.4f);
        // Text and sound play everywhere; only the owner picks the target and launches strikes.
        if (!GameApi.IsOwner(Data)) return;
        var target = GameApi.NearestEnemy(Owner, Owner.transform.position);
        if (target == null) return;
        var n = Mathf.Min(Stacks, 3);
        for (var i = 0; i < n; i++)
            StrikeFx.Launch(Owner, target, StrikeFx.Mode.Lightning, (i % 2 == 0 ? 1 : -1) * 2.6f * ((i + 1) / 2), 1);
    }
}

// Nova Block — on a block (5 s cooldown) releases a ring blast of radius 5 around
// the player; radius and force are scaled by the Guard theme, force also by Scale.
public sealed class NovaBlockEffect : MayhemEffect
{
    private const float Cooldown = 5f;
    private static readonly Color Blue = new Color(0.5f, 0.8f, 1f);

    private const float Radius = 5f;
    private System.Action<BlockTrigger.BlockTriggerType> handler;
    private float ready;

    protected override void Begin()
    {
        handler = delegate (BlockTrigger.BlockTriggerType t) { Nova(); };
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset() => ready = 0f;

    private void Nova()
    {
        if (Dead || Time.time < ready) return;
        ready = Time.time + Cooldown;
        var at = Owner.transform.position;
        var th = Synergy.Mult(Owner, Theme.Guard);
        // The outer ring's size follows the Guard multiplier; the inner white ring stays fixed.
        Vfx.Ring(at, Blue, 11f * th, 0.45f);
        Vfx.Ring(at, Color.white, 6.5f, 0.25f);
        Vfx.Burst(at, Kind.Star, Blue, 12, 11f, 0.5f, 0.8f, 0f);
        ShakeFx.Kick(0.2f, 0.25f);
        Sfx.Cue("nova_block", at, 0.6f, 1f);
        // Worked case: Scale 2 and th 1.2 give radius 6 and force 8 × 1.8 × 1.2 = 17.28.
        Combat.Blast(Owner, at, Radius * th, 8f * Mathf.Min(Scale, 1.8f) * th, 15f, 0.6f, null);
    }
}

// Mine Layer — on a block (3 s cooldown) plants a mine 0.7 units below the player;
// at most 3 + (Stacks - 1) stay, the oldest removed first. Mines are cleared on
// round reset, battle end and when the effect ends.
public sealed class MineLayerEffect : MayhemEffect
{
    private const float Cooldown = 3f;
    private System.Action<BlockTrigger.BlockTriggerType> handler;
    /// <summary>
    /// Ordered oldest first, so index 0 is always the next mine to remove.
    /// </summary>
    private readonly List<MineFx> mines = new List<MineFx>();
    private float ready;

    protected override void Begin()
    {
        handler = delegate (BlockTrigger.BlockTriggerType t) { Drop(); };
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        Clear();
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset()
    {
        ready = 0f;
        Clear(); // round resets = new level; mines don't survive it
    }

    protected override void OnBattleEnd() => Clear();

    private void Clear()
    {
        // Entries for mines already destroyed compare equal to null and are skipped.
        foreach (var m in mines) if (m != null) m.Remove();
        mines.Clear();
    }

    private void Drop()
    {
        if (Dead || Time.time < ready) return;
        ready = Time.time + Cooldown;
        // Destroyed mines are pruned before counting, so detonated mines free their slots.
        mines.RemoveAll(m => m == null);
        var cap = 3 + (Stacks - 1);
        // The loop drops oldest mines until one slot is free, and also trims several if Stacks
        // fell. Worked case: cap 3 with 3 mines removes one, then the add makes 3.
        while (mines.Count >= cap) { mines[0].Remove(); mines.RemoveAt(0); }
        mines.Add(MineFx.Create(Owner, Owner.transform.position + Vector3.down * 0.7f));
    }
}
