using UnityEngine;

namespace MildMayhem.Effects;

public sealed class ChaosEffect : MayhemEffect
{
    private const float Interval = 5f;
    private const float Duration = 3f;

    private float timer;
    private float until;
    private float sparkle;
    private int tick;
    private System.Action revert;

    protected override void OnRoundReset()
    {
        // Undo any active buff before the interval restarts, so nothing carries into the next
        // round.
        Revert();
        timer = 0f;
    }

    protected override void End() => Revert();

    protected override void Tick()
    {
        if (Dead) return;

        sparkle -= Time.deltaTime;
        if (sparkle <= 0f)
        {
            sparkle = 0.12f;
            Vector3 at = new(Random.Range(-1f, 1f), Random.Range(-1f, 1.5f), 0f);
            Visuals.Vfx.Burst(Owner.transform.position + at, Visuals.Kind.Star,
                Color.HSVToRGB(Random.value, 0.6f, 1f), 1, 1.5f, 0.6f, 0.45f);
        }

        if (revert != null && Time.time >= until) Revert();

        timer += Time.deltaTime;
        // A new buff starts only when the previous one has reverted and battle is active. The
        // timer resets at each trigger, so triggers come 5 s apart: a 3 s buff, then a 2 s gap.
        if (timer < Interval || revert != null || !BattleActive) return;
        timer = 0f;
        Trigger();
    }

    private void Revert()
    {
        // The field is cleared before invoking, so the same revert never runs twice.
        var r = revert;
        revert = null;
        r?.Invoke();
    }

    private void Trigger()
    {
        int seed = GameApi.ViewId(Data) * 31337;
        // The seed comes from the view id and a trigger counter, so effects with the same view id
        // and count pick the same buff.
        System.Random random = Rand.Make(seed + (++tick) * 7727);
        until = Time.time + Duration;

        Vector3 at = Owner.transform.position + Vector3.up * 1.6f;
        Visuals.Vfx.Ring(Owner.transform.position, Color.HSVToRGB((float)random.NextDouble(), 0.6f, 1f), 6f, 0.5f);

        switch (random.Next(4))
        {
            case 0:
                float gravity = -0.55f;
                Data.stats.gravity += gravity;
                // The undo subtracts exactly what was added, so other gravity changes made during
                // the 3 s are kept.
                revert = () => Data.stats.gravity -= gravity;
                Fx.Pop(at, "???", Color.magenta);
                Visuals.Sfx.Cue("only_claude_knows", Owner.transform.position, 0.5f);
                break;
            case 1:
                float speed = 0.8f;
                Data.stats.movementSpeed += speed;
                revert = () => Data.stats.movementSpeed -= speed;
                Fx.Pop(at, "ZOOM", Color.cyan);
                break;
            case 2:
                Gun.numberOfProjectiles += 3;
                Gun.spread += 0.1f;
                revert = () =>
                {
                    // Clamped to at least one projectile and zero spread if the stats dropped
                    // meanwhile. The undo is then not exact.
                    Gun.numberOfProjectiles = Mathf.Max(1, Gun.numberOfProjectiles - 3);
                    Gun.spread = Mathf.Max(0f, Gun.spread - 0.1f);
                };
                Fx.Pop(at, "BULLET WEATHER", Color.yellow);
                break;
            default:
                Gun.attackSpeed *= 0.5f;
                // Halving and doubling are exact in floating point.
                revert = () => Gun.attackSpeed *= 2f;
                Fx.Pop(at, "TURBO", Color.red);
                break;
        }
    }
}
