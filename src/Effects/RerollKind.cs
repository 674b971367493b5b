namespace MildMayhem.Effects
{
    /// <summary>
    /// One value per queued card change. TakeEverythingCard queues through QueueTakeAll instead of
    /// passing TakeAll here.
    /// </summary>
    public enum RerollKind { Tableflip, D100, Pirate, TakeAll }
}
