using UnityEngine;

namespace MildMayhem.Effects;

public sealed class SkyFallingEffect : MayhemEffect
{
    private const float Interval = 8f;
    private float timer;
    private int wave;

    /// <summary>
    /// Each stack past the first adds 35% to the rate. The 8 s interval becomes 8 / 1.7 ≈ 4.7 s at
    /// 3 stacks.
    /// </summary>
    protected override float Rate => 1f + .35f * (Stacks - 1);

    protected override void OnRoundReset() => timer = 0;

    protected override void Tick()
    {
        if (Dead || !BattleActive) return;
        timer += Time.deltaTime;
        if (timer < Interval / Rate) return;
        timer = 0;
        if (!GameApi.IsOwner(Data)) return;
        // This fires 7 meteors, plus 2 per extra stack, with at most 14.
        var count = Mathf.Min(7 + 2 * (Stacks - 1), 14);
        MeteorFx.Launch(Owner, count, GameApi.ViewId(Data) * 3571 + ++wave * 1229 + Fight * 31, 0);
        Fx.Pop(Owner.transform.position + Vector3.up * 1.6f, "INCOMING!", new Color(1f, .5f, .2f));
    }
}
