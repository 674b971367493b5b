using UnityEngine;

namespace MildMayhem.Effects;

public sealed class PokeBallEffect : MayhemEffect
{
    private const float Cooldown = 12f;
    private static readonly Color Red = new(1f, 0.3f, 0.3f);

    private System.Action<BlockTrigger.BlockTriggerType> handler;
    private float ready;
    private int throwCount;

    protected override void Begin()
    {
        handler = _ => Throw();
        Block.BlockAction += handler;
    }

    protected override void End()
    {
        if (Block != null && handler != null) Block.BlockAction -= handler;
    }

    protected override void OnRoundReset() => ready = 0f;

    private void Throw()
    {
        if (Dead || Time.time < ready) return;
        Player target = GameApi.NearestEnemy(Owner, Owner.transform.position);
        // With no enemy, the cooldown is not spent.
        if (target == null) return;
        ready = Time.time + Cooldown;

        Vector3 from = Owner.transform.position + Vector3.up * 0.5f;

        Vector2 toTarget = target.transform.position - from;
        // Speed is 1.2 × distance, held between 12 and 22, plus an upward 4 for an arc. For
        // example, 5 units away gives speed 12.
        Vector2 velocity = toTarget.normalized * Mathf.Clamp(toTarget.magnitude * 1.2f,
            Cooldown, 22f) + Vector2.up * 4f;

        // Creature type 0–3 is seeded from the view id and throw count.
        int type = Rand.Make(GameApi.ViewId(Data) * 5003 + (++throwCount) * 389).Next(4);
        var bolt = Bolt.Spawn(Owner, from, velocity, 8f, 1.5f, Visuals.Kind.PokeBall,
            Color.white, 1.1f, 10f, 1f, 0.35f, 0f, 0f, false, 0f);
        bolt.gameObject.AddComponent<Visuals.SkinFx>().Spin = 720f;
        // Captured in locals so the landing callback uses this throw's owner and data.
        var owner = Owner;
        var data = Data;
        bolt.OnFinish = p => CritterActor.Create(owner, data, p, type);
        Fx.Pop(from + Vector3.up, "GO!", Red);
        Visuals.Sfx.Cue("poke_ball", Owner.transform.position, 0.5f);
    }
}
