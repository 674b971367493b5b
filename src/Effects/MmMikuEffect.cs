namespace MildMayhem.Effects;

// Miku — every 12 s sends card action 7 for the owner.
public sealed class MmMikuEffect : MmTimedEffect
{
    protected override float Interval => 12f;

    /// <summary>
    /// Sends card action 7 each interval; the third argument is always null.
    /// </summary>
    protected override void Fire() => CardActions.Send(CardActions.Miku, Owner, null);
}
