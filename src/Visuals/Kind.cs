/*
 * Sprite kinds for the Visuals namespace, from plain shapes such as Dot and Ring to themed
 * objects.
 */
namespace MildMayhem.Visuals
{
    /// <summary>
    /// Members take implicit values from zero in order, so inserting one mid-list shifts every
    /// later member's numeric value.
    /// </summary>
    public enum Kind
    {
        Dot,
        Puff,
        Star,
        Cannonball,
        Coin,
        Duck,
        Meteor,
        Candy,
        Peel,
        Drop,
        Flame,
        Bolt,
        Ring,
        Boomerang,
        Meeseeks,
        Sword,
        Crescent,
        PokeBall,
        Critter,
        Portal,
        Hole,
        Bee,
        Seven,
        Cherry,
        Lemon,
        Panel,
        Snowball,
        Cow,
        Clock,
        Clover,
        Lighter,
        Fly,
        Bomb,
        Pizza,
        Campfire,
        Spike,
        Die,
        Bird,
        Trap,
        Bear,
        Anvil,
        Axe,
        Crate,
        Sentry,
        Rocket,
        Miku
    }
}
