/*
 * Checks that SpriteBank paints each kind's shape on a clear square canvas sized for that kind,
 * and returns the same sprite when asked again.
 */
using MildMayhem.Visuals;
using UnityEngine;
using Xunit;

public class SpriteBankTests
{
    [Fact]
    public void GetPaintsTheKindsShapeOnACanvasOfItsSizeWithTheRestClearAndKeepsIt()
    {
        Sprite star = SpriteBank.Get(Kind.Star);
        Assert.Equal(new Rect(0, 0, 64, 64), star.rect);
        Color[] px = star.texture.GetPixels();
        // GetPixels is row by row from the bottom left, so (32, 8) is index 8 * 64 + 32 = 544.
        Color At(int x, int y) => px[y * 64 + x];
        // The centre and the tips along both axes are painted; the corners between the tips stay clear.
        Assert.Equal(Color.white, At(32, 32));
        Assert.Equal(Color.white, At(32, 8));
        Assert.Equal(Color.white, At(8, 32));
        Assert.Equal(0f, At(10, 10).a);
        Assert.Equal(0f, At(54, 54).a);
        // Same reference, so the sprite is kept rather than painted again.
        Assert.Same(star, SpriteBank.Get(Kind.Star));

        Sprite meeseeks = SpriteBank.Get(Kind.Meeseeks);
        Assert.Equal(96, meeseeks.texture.width);
        // Pixel 0 is the bottom-left corner, which must stay clear.
        Assert.Equal(0f, meeseeks.texture.GetPixels()[0].a);
    }
}
