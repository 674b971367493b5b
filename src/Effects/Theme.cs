/*
 * Eight categories for effects, separate from the card color theme.
 */
namespace MildMayhem.Effects
{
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
