namespace MildMayhem.Visuals
{
    /// <summary>
    /// Values follow declaration order, so adding new sounds at the end keeps existing values
    /// stable.
    /// </summary>
    public enum Snd
    {
        Boom, Crack, Ding, Thump, Whoosh, Zap, BrimCharge, BrimBeam, MeteorFall, Impact,
        Moo, Pop, Coin, Magic, Buzz, Chime, Boing, Tick
    }
}
