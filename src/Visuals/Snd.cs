/*
 * Named sounds for the Visuals namespace; the cards in this document cue sounds by string through
 * Sfx.Cue instead.
 */
namespace MildMayhem.Visuals
{
    public enum Snd
    {
        Boom,
        Crack,
        Ding,
        Thump,
        Whoosh,
        Zap,
        BrimCharge,
        BrimBeam,
        MeteorFall,
        Impact,
        Moo,
        Pop,
        Coin,
        Magic,
        Buzz,
        Chime,
        Boing,
        Tick
    }
}
