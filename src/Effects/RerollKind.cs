namespace MildMayhem.Effects
{
    /// <summary>
    /// One value per reroll card, passed to CardRerolls.Queue. TakeEverythingCard queues through
    /// QueueTakeAll instead of passing TakeAll here.
    /// </summary>
    public enum RerollKind
    {
        Tableflip,
        D100,
        Pirate,
        TakeAll
    }
}
