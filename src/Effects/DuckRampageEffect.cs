/*
 * Throws a fan of ducks toward the nearest enemy when the owner blocks, at most once per three
 * seconds. On the owning client, Throw sends a network event carrying a seed and a duck count, and
 * Spawn builds the volley from them.
 */
using UnityEngine;

namespace MildMayhem.Effects;

public sealed class DuckRampageEffect : MayhemEffect
{
    private const float Cooldown = 3f;
    private static readonly Color Yellow = new(1f, 0.9f, .3f);
    private System.Action<BlockTrigger.BlockTriggerType>? handler;
    private float ready;
    private int wave;

    protected override void Begin()
    {
        // The block type is ignored, so any block action attempts a throw.
        handler = _ => Throw();
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset() => ready = 0;

    private void Throw()
    {
        if (Dead || Time.time < ready) return;
        // The cooldown is set before the ownership check, so non-owner clients wait too.
        ready = Time.time + Cooldown;
        if (!GameApi.IsOwner(Data)) return;
        var target = GameApi.NearestEnemy(Owner, Owner.transform.position);
        if (target == null) return;
        // Four ducks, plus up to three from stacks and up to three Swarm extras: 1 stack and 5
        // extras give 4+1+3=8.
        var count = 4 + Mathf.Min(Stacks, 3) + Mathf.Min(Synergy.Extra(Owner, Theme.Swarm), 3);
        // The seed mixes view id, an incrementing wave and the fight number; the count is sent as
        // text.
        Net.Event(Net.EvDucks, Owner, target, GameApi.ViewId(Data) * 4099 + ++wave * 977 + Fight * 13, count.ToString());
    }

    public static void Spawn(Player owner, Player? target, int seed, float[] f)
    {
        if (owner == null) return;
        // Clamped to 1..20, or 5 when no value arrives.
        var count = f.Length > 0 ? Mathf.Clamp((int)f[0], 1, 20) : 5;
        var rng = Rand.Make(seed);
        var origin = owner.transform.position + Vector3.up * 1f;
        Vector2 dir = target != null ? (Vector2)(target.transform.position - origin) : Vector2.right;
        // Avoids normalizing a near-zero vector when the target sits on the origin.
        if (dir.sqrMagnitude < 0.01f) dir = Vector2.right;
        dir.Normalize();
        for (var i = 0; i < count; i++)
        {
            // Spread of up to ±7 degrees, applied as a 2D rotation of dir.
            var ang = ((float)rng.NextDouble() - .5f) * 14f * Mathf.Deg2Rad;
            var cs = Mathf.Cos(ang);
            var sn = Mathf.Sin(ang);
            var d = new Vector2(dir.x * cs - dir.y * sn, dir.x * sn + dir.y * cs);
            var speed = 24f + (float)rng.NextDouble() * 5f;
            DuckBody.Spawn(owner, origin + (Vector3)(d * (.6f + .25f * i)), d * speed);
        }
        Visuals.Vfx.Ring(origin, Yellow, 5f, .4f);
        Visuals.Vfx.Burst(origin, Visuals.Kind.Puff, new Color(1f, 1f, .8f, .8f), 8, 4f, .5f, 1.2f);
        Fx.Pop(origin + Vector3.up, "QUACK!", Yellow);
        Visuals.Sfx.Cue("rubber_duck_rampage", origin, 0.6f);
    }
}
