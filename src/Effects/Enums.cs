namespace MildMayhem.Effects
{
    /// <summary>
    /// One value per reroll card, passed to CardRerolls.Queue.
    /// </summary>
    public enum RerollKind
    {
        Tableflip,
        D100,
        Pirate
    }

    internal enum Theme
    {
        Sky,
        Explosive,
        Swarm,
        Fire,
        Luck,
        Mobility,
        Guard,
        Multishot
    }
}
