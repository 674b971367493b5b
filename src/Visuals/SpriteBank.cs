/*
 * Paints a fixed set of small sprites in code and hands them out by Kind, building each one only
 * when it is first needed. Get checks a static dictionary and calls Build only when no live sprite
 * is stored. Build gives each case its own PixelCanvas and issues that case's fill calls in a
 * fixed order. Most cases end with a two-pixel Ink outline, and every case converts its canvas
 * with ToSprite. Most canvases are 64 by 64, one case uses 96 by 96, and the fallback uses 32 by
 * 32.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Visuals
{
    /// <summary>
    /// Sprite art painted in code through the small <see cref="PixelCanvas"/>. Each sprite
    /// is built on first request and cached. Sprites are keyed by <see cref="Kind"/>.
    /// </summary>
    internal static class SpriteBank
    {
        /// <summary>
        /// Static and private, so the dictionary is shared by every caller for the life of the app
        /// domain. Entries are never removed here. Get only overwrites an entry once its stored
        /// sprite reads as null.
        /// </summary>
        private static readonly Dictionary<Kind, Sprite> Cache = new Dictionary<Kind, Sprite>();
        /// <summary>
        /// Shared dark colour for outlines, eyes and other details. The three-argument Unity Color
        /// constructor sets alpha to 1, so Ink is fully opaque, like every Rgb result.
        /// </summary>
        private static readonly Color Ink = new Color(0.09f, 0.085f, 0.13f);

        /// <summary>
        /// Gives the same result as Unity's three-argument Color constructor, which also sets alpha
        /// to 1. The few translucent fills pass a fourth component to new Color directly instead.
        /// </summary>
        private static Color Rgb(float r, float g, float b) { return new Color(r, g, b, 1f); }

        /// <summary>
        /// The only public entry point. Repeated calls with one Kind return the same Sprite
        /// instance for as long as it lives. Destroying that instance makes the next call paint and
        /// store a fresh one.
        /// </summary>
        public static Sprite Get(Kind k)
        {
            // The s != null test uses Unity's overloaded object equality. A destroyed sprite can
            // still sit in the dictionary but compares equal to null, so it is rebuilt rather than
            // returned.
            if (Cache.TryGetValue(k, out Sprite s) && s != null) return s;
            s = Build(k);
            // Uses the indexer rather than Add, so the stale entry left by a destroyed sprite is
            // replaced instead of throwing on a duplicate key.
            Cache[k] = s;
            return s;
        }

        /// <summary>
        /// Each branch creates its own canvas, so no pixels carry over between sprites. Calls run
        /// top to bottom, so later shapes are issued after earlier ones. Where Outline(2, Ink)
        /// appears, it follows every fill in its branch. Puff, Star, Ring, Portal, Hole and the
        /// default branch have no Outline call.
        /// </summary>
        private static Sprite Build(Kind k)
        {
            switch (k)
            {
                case Kind.Puff:
                {
                    // A radius of 31 around the centre (32, 32) stops one pixel short of each
                    // canvas edge.
                    var p = new PixelCanvas(64, 64); p.Radial(32, 32, 31, Color.white);
                    return p.ToSprite();
                }
                case Kind.Star:
                {
                    var p = new PixelCanvas(64, 64);
                    // The four triangles share the centre point (32, 32). Each base is 16 px wide
                    // (24 to 40) and lies across the centre. Each tip sits 29 px out, at 3 or 61
                    // on one axis, giving four equal points.
                    p.Tri(32, 3, 40, 32, 24, 32, Color.white);
                    p.Tri(32, 61, 40, 32, 24, 32, Color.white);
                    p.Tri(3, 32, 32, 40, 32, 24, Color.white);
                    p.Tri(61, 32, 32, 40, 32, 24, Color.white);
                    return p.ToSprite();
                }
                case Kind.Cannonball:
                {
                    var p = new PixelCanvas(64, 64);
                    // The fuse starts at (40, 50), about 21.5 px from the ball centre (32, 30),
                    // just inside the ball's radius of 22. It ends at (46, 58), next to the spark
                    // ellipse at (47, 59) that is issued after the ball.
                    p.Line(40, 50, 46, 58, 2f, Rgb(0.6f, 0.42f, 0.2f));
                    p.Ellipse(32, 30, 22, 22, Rgb(0.2f, 0.21f, 0.27f));
                    p.Ellipse(24, 38, 7f, 5f, Rgb(0.62f, 0.64f, 0.74f));
                    p.Ellipse(47, 59, 4f, 4f, Rgb(1f, 0.72f, 0.2f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Coin:
                {
                    var p = new PixelCanvas(64, 64);
                    // The rim has radius 25 and the face radius 18, which leaves a 7 px band
                    // between them. The 4 by 20 box is drawn at the centre of the face.
                    p.Ellipse(32, 32, 25, 25, Rgb(1f, 0.85f, 0.25f));
                    p.Ellipse(32, 32, 18, 18, Rgb(1f, 0.94f, 0.6f));
                    p.Box(30, 22, 34, 42, Rgb(0.85f, 0.65f, 0.15f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Duck:
                {
                    var p = new PixelCanvas(64, 64);
                    // The tail triangle is issued before the body ellipse. The body centre (30,
                    // 24) with x radius 21 covers x 9 to 51.
                    p.Tri(10, 22, 2, 36, 18, 28, Rgb(1f, 0.85f, 0.2f));
                    p.Ellipse(30, 24, 21, 14, Rgb(1f, 0.85f, 0.2f));
                    p.Ellipse(26, 24, 10, 6, Rgb(0.95f, 0.7f, 0.1f));
                    p.Ellipse(46, 42, 11, 11, Rgb(1f, 0.85f, 0.2f));
                    // The beak tip at x 63 is the last column of the 64-wide canvas.
                    p.Tri(55, 44, 63, 41, 55, 37, Rgb(1f, 0.55f, 0.1f));
                    p.Ellipse(49, 46, 2.5f, 2.5f, Ink);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Meteor:
                {
                    var p = new PixelCanvas(64, 64);
                    // Both tail triangles share the apex x of 32 and reach y 62 and y 52. The
                    // yellow base (25 to 39) lies inside the orange base (18 to 46). Both bases
                    // sit at y 30, inside the rock disc that spans y 5 to 39.
                    p.Tri(18, 30, 46, 30, 32, 62, Rgb(1f, 0.55f, 0.12f));
                    p.Tri(25, 30, 39, 30, 32, 52, Rgb(1f, 0.88f, 0.3f));
                    p.Ellipse(32, 22, 17, 17, Rgb(0.46f, 0.3f, 0.26f));
                    p.Ellipse(27, 26, 4f, 3f, Rgb(0.3f, 0.2f, 0.18f));
                    p.Ellipse(37, 18, 3f, 3f, Rgb(0.3f, 0.2f, 0.18f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Candy:
                {
                    var p = new PixelCanvas(64, 64);
                    // The two side triangles have their tips at x 18 and x 46 and splay out to x 5
                    // and x 59. The 15 by 11 ellipse spans x 17 to 47, so it covers both tips. The
                    // grey box uses the three-argument Color and stays opaque.
                    p.Tri(18, 32, 5, 44, 5, 20, Color.white);
                    p.Tri(46, 32, 59, 44, 59, 20, Color.white);
                    p.Ellipse(32, 32, 15, 11, Color.white);
                    p.Box(29, 22, 33, 42, new Color(0.8f, 0.8f, 0.8f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Peel:
                {
                    var p = new PixelCanvas(64, 64);
                    // Three flaps sit around one 48 by 18 ellipse: left, right, and a centre one
                    // whose tip reaches y 6. The small brown ellipse at the same centre is issued
                    // last before the outline.
                    p.Tri(10, 24, 2, 38, 18, 30, Rgb(1f, 0.9f, 0.3f));
                    p.Tri(54, 24, 62, 38, 46, 30, Rgb(1f, 0.9f, 0.3f));
                    p.Tri(24, 20, 32, 6, 40, 20, Rgb(1f, 0.9f, 0.3f));
                    p.Ellipse(32, 26, 24, 9, Rgb(1f, 0.9f, 0.3f));
                    p.Ellipse(32, 26, 3, 2, Rgb(0.5f, 0.35f, 0.1f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Drop:
                {
                    var p = new PixelCanvas(64, 64);
                    // The disc centred at y 24 with radius 13 spans y 11 to 37, so it overlaps the
                    // triangle's base at y 30. The triangle's point reaches y 56. The highlight is
                    // the only fill here with alpha 0.6.
                    p.Tri(24, 30, 40, 30, 32, 56, Color.white);
                    p.Ellipse(32, 24, 13, 13, Color.white);
                    p.Ellipse(27, 28, 3, 3, new Color(1f, 1f, 1f, 0.6f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Flame:
                {
                    var p = new PixelCanvas(64, 64);
                    // Layers are issued from outer to inner. First an orange triangle and
                    // radius-17 disc, then a smaller yellow triangle (23 to 41, point at y 50),
                    // then a pale radius-9 disc centred 2 px above the outer disc's centre.
                    p.Tri(16, 26, 48, 26, 32, 62, Rgb(1f, 0.5f, 0.1f));
                    p.Ellipse(32, 22, 17, 17, Rgb(1f, 0.5f, 0.1f));
                    p.Tri(23, 24, 41, 24, 32, 50, Rgb(1f, 0.85f, 0.25f));
                    p.Ellipse(32, 20, 9, 9, Rgb(1f, 0.92f, 0.5f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Bolt:
                {
                    var p = new PixelCanvas(64, 64);
                    // The blue stroke is 8 wide and runs from x 10 to 54. The white core is 3.5
                    // wide and runs from x 16 to 50, 6 px shorter at each end, so blue shows
                    // around both tips.
                    p.Line(10, 32, 54, 32, 8f, Rgb(0.55f, 0.82f, 1f));
                    p.Line(16, 32, 50, 32, 3.5f, Color.white);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Ring:
                {
                    var p = new PixelCanvas(64, 64);
                    // A single band between radii 26 and 30, 4 px thick, with no fill inside and
                    // no Outline.
                    p.Annulus(32, 32, 26, 30, Color.white);
                    return p.ToSprite();
                }
                case Kind.Boomerang:
                {
                    var p = new PixelCanvas(64, 64);
                    // Both 7-wide arms meet at (30, 18). The 2.5-wide inner lines pass through
                    // (30, 21), 3 px further along y, and stop short of both arm ends (10 against
                    // 8, 52 against 56).
                    p.Line(8, 48, 30, 18, 7f, Rgb(0.95f, 0.55f, 0.15f));
                    p.Line(30, 18, 56, 40, 7f, Rgb(0.95f, 0.55f, 0.15f));
                    p.Line(10, 46, 30, 21, 2.5f, Rgb(1f, 0.8f, 0.4f));
                    p.Line(30, 21, 52, 39, 2.5f, Rgb(1f, 0.8f, 0.4f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Meeseeks:
                {
                    // This is the one 96 by 96 canvas. The body ellipse reaches y 62 + 26 = 88 and
                    // the right arm reaches x 80, both past a 64 grid. The local c holds the
                    // single colour used for every limb, the head and the body.
                    var p = new PixelCanvas(96, 96);
                    var c = Rgb(0.36f, 0.74f, 0.96f);
                    p.Line(40, 24, 40, 6, 5f, c); p.Line(58, 24, 58, 6, 5f, c); // antennae
                    p.Ellipse(49, 34, 17, 15, c);                               // head
                    p.Line(35, 40, 18, 56, 4f, c);                              // arm L
                    p.Line(63, 40, 80, 58, 4f, c);                              // arm R
                    p.Ellipse(49, 62, 22, 26, c);                               // body
                    // Each dark pupil is offset 1 px in x and 1 px lower in y from the centre of
                    // its white eye ellipse.
                    p.Ellipse(41, 66, 7, 8.5f, Color.white); p.Ellipse(57, 66, 7, 8.5f, Color.white);
                    p.Ellipse(42, 65, 3f, 4f, Ink); p.Ellipse(58, 65, 3f, 4f, Ink); // eyes
                    p.Line(39, 53, 45, 50, 1.5f, Ink);                          // tiny grin
                    p.Line(45, 50, 53, 50, 1.5f, Ink);
                    p.Line(53, 50, 59, 53, 1.5f, Ink);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Sword:
                {
                    var p = new PixelCanvas(64, 64);
                    // The blade runs from y 24 to 54, with a tip triangle from 54 to 63. The white
                    // centre line (26 to 52) sits inside the 5-wide blade. The blue crossbar spans
                    // x 16 to 48, and its two gold ends are centred exactly on those edges.
                    p.Line(32, 24, 32, 54, 5f, Rgb(0.85f, 0.92f, 1f));
                    p.Tri(27, 54, 37, 54, 32, 63, Rgb(0.85f, 0.92f, 1f));
                    p.Line(32, 26, 32, 52, 1.5f, Color.white);
                    p.Line(32, 7, 32, 16, 3f, Rgb(0.45f, 0.28f, 0.15f));
                    p.Box(16, 16, 48, 23, Rgb(0.25f, 0.4f, 0.85f));
                    p.Ellipse(16, 19, 4, 5, Rgb(0.95f, 0.8f, 0.3f)); p.Ellipse(48, 19, 4, 5, Rgb(0.95f, 0.8f, 0.3f));
                    p.Ellipse(32, 5, 4.5f, 4.5f, Rgb(0.95f, 0.8f, 0.3f));
                    p.Ellipse(32, 19, 2.5f, 2.5f, Rgb(0.4f, 0.9f, 0.8f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Crescent:
                {
                    var p = new PixelCanvas(64, 64);
                    // The disc centred at (30, 32) with radius 27 spans x 3 to 57. The Cut region
                    // is centred 13 px to the left with radius 25 and spans x -8 to 42. On the
                    // centre row, only x 42 to 57 lies outside it.
                    p.Ellipse(30, 32, 27, 27, Color.white);
                    p.Cut(17, 32, 25, 25);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.PokeBall:
                {
                    var p = new PixelCanvas(64, 64);
                    // The two EllipseHalf calls share centre and radius and differ only in colour
                    // and in the last argument, 1 then -1. The Ink band spans x 7 to 57, the full
                    // 50 px diameter, at y 30 to 34. The Ink radius-9 and white radius-6 discs
                    // then leave a 3 px dark ring at the middle.
                    p.EllipseHalf(32, 32, 25, 25, Rgb(0.9f, 0.15f, 0.15f), 1);
                    p.EllipseHalf(32, 32, 25, 25, Color.white, -1);
                    p.Box(7, 30, 57, 34, Ink);
                    p.Ellipse(32, 32, 9, 9, Ink);
                    p.Ellipse(32, 32, 6, 6, Color.white);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Critter:
                {
                    var p = new PixelCanvas(64, 64);
                    // Every fill before the eyes is white, so the shape is read through the Ink
                    // eyes, the pink cheeks and the two short grin strokes. The main ellipse spans
                    // y 9 to 47.
                    p.Tri(14, 40, 20, 60, 30, 44, Color.white);
                    p.Tri(50, 40, 44, 60, 34, 44, Color.white);
                    p.Ellipse(22, 10, 7, 5, Color.white);
                    p.Ellipse(42, 10, 7, 5, Color.white);
                    p.Ellipse(32, 28, 22, 19, Color.white);
                    p.Ellipse(24, 32, 3, 4, Ink); p.Ellipse(40, 32, 3, 4, Ink);
                    p.Ellipse(19, 24, 4, 3, Rgb(1f, 0.55f, 0.55f)); p.Ellipse(45, 24, 4, 3, Rgb(1f, 0.55f, 0.55f));
                    p.Line(28, 24, 32, 21, 1.3f, Ink); p.Line(32, 21, 36, 24, 1.3f, Ink);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Portal:
                {
                    var p = new PixelCanvas(64, 64);
                    // Five concentric discs with radii 30, 26, 20, 15 and 8 are issued largest
                    // first, alternating dark and light green. This leaves visible rings 4, 6, 5
                    // and 7 px wide around a dark core. The three pale spokes all start at the
                    // centre, and there is no Outline.
                    p.Ellipse(32, 32, 30, 30, Rgb(0.1f, 0.5f, 0.15f));
                    p.Ellipse(32, 32, 26, 26, Rgb(0.25f, 0.9f, 0.3f));
                    p.Ellipse(32, 32, 20, 20, Rgb(0.1f, 0.5f, 0.15f));
                    p.Ellipse(32, 32, 15, 15, Rgb(0.55f, 1f, 0.55f));
                    p.Ellipse(32, 32, 8, 8, Rgb(0.05f, 0.3f, 0.08f));
                    p.Line(32, 32, 54, 42, 2f, Rgb(0.85f, 1f, 0.85f));
                    p.Line(32, 32, 10, 22, 2f, Rgb(0.85f, 1f, 0.85f));
                    p.Line(32, 32, 38, 58, 2f, Rgb(0.85f, 1f, 0.85f));
                    return p.ToSprite();
                }
                case Kind.Hole:
                {
                    var p = new PixelCanvas(64, 64);
                    // A dark radius-30 disc carries two lighter bands, 20 to 25 and 10 to 14. A
                    // black radius-7 core sits in the middle, and four spokes radiate from the
                    // centre. There is no Outline.
                    p.Ellipse(32, 32, 30, 30, Rgb(0.12f, 0.06f, 0.22f));
                    p.Annulus(32, 32, 20, 25, Rgb(0.5f, 0.3f, 0.9f));
                    p.Annulus(32, 32, 10, 14, Rgb(0.75f, 0.55f, 1f));
                    p.Ellipse(32, 32, 7, 7, Color.black);
                    p.Line(32, 32, 54, 18, 2f, Rgb(0.85f, 0.7f, 1f));
                    p.Line(32, 32, 10, 46, 2f, Rgb(0.85f, 0.7f, 1f));
                    p.Line(32, 32, 18, 8, 2f, Rgb(0.85f, 0.7f, 1f));
                    p.Line(32, 32, 48, 56, 2f, Rgb(0.85f, 0.7f, 1f));
                    return p.ToSprite();
                }
                case Kind.Bee:
                {
                    var p = new PixelCanvas(64, 64);
                    // The wings use alpha 0.95 and are issued before the stinger, body, stripes
                    // and head. The two Ink stripes at x 24 and 32 are slightly shorter than the
                    // 22-tall body.
                    p.Ellipse(26, 46, 10, 7, new Color(0.8f, 0.95f, 1f, 0.95f));
                    p.Ellipse(38, 46, 8, 6, new Color(0.8f, 0.95f, 1f, 0.95f));
                    p.Tri(14, 30, 4, 32, 14, 34, Ink);
                    p.Ellipse(30, 30, 16, 11, Rgb(1f, 0.85f, 0.2f));
                    p.Line(24, 21, 24, 39, 2.5f, Ink);
                    p.Line(32, 20, 32, 40, 2.5f, Ink);
                    p.Ellipse(46, 32, 8, 8, Rgb(1f, 0.85f, 0.2f));
                    p.Ellipse(48, 34, 2, 2, Ink);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Seven:
                {
                    var p = new PixelCanvas(64, 64);
                    // Only two 5-wide strokes: a 32 px bar at y 50, then a diagonal from its right
                    // end (48, 50) to (26, 12).
                    p.Line(16, 50, 48, 50, 5f, Rgb(0.9f, 0.1f, 0.15f));
                    p.Line(48, 50, 26, 12, 5f, Rgb(0.9f, 0.1f, 0.15f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Cherry:
                {
                    var p = new PixelCanvas(64, 64);
                    // Both stems meet at (34, 52), where the leaf ellipse sits. The two radius-10
                    // fruits are issued after the stems. The highlight at (19, 23) lies inside the
                    // first fruit.
                    p.Line(22, 26, 34, 52, 2f, Rgb(0.2f, 0.6f, 0.2f));
                    p.Line(42, 24, 34, 52, 2f, Rgb(0.2f, 0.6f, 0.2f));
                    p.Ellipse(40, 54, 8, 4, Rgb(0.3f, 0.8f, 0.3f));
                    p.Ellipse(22, 20, 10, 10, Rgb(0.9f, 0.1f, 0.2f));
                    p.Ellipse(42, 18, 10, 10, Rgb(0.9f, 0.1f, 0.2f));
                    p.Ellipse(19, 23, 3, 3, Rgb(1f, 0.6f, 0.6f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Lemon:
                {
                    var p = new PixelCanvas(64, 64);
                    // The body spans x 9 to 55. The end triangles reach x 8 and 56, and their
                    // bases at x 14 and 50 lie inside the body.
                    p.Ellipse(32, 32, 23, 16, Rgb(1f, 0.92f, 0.3f));
                    p.Tri(8, 32, 14, 27, 14, 37, Rgb(1f, 0.92f, 0.3f));
                    p.Tri(56, 32, 50, 27, 50, 37, Rgb(1f, 0.92f, 0.3f));
                    p.Ellipse(24, 38, 6, 3, Rgb(1f, 1f, 0.7f));
                    p.Ellipse(44, 48, 7, 3, Rgb(0.3f, 0.8f, 0.3f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Panel:
                {
                    var p = new PixelCanvas(64, 64);
                    // Forms a rounded square from two crossing boxes, 48 by 56 and 56 by 48. A
                    // radius-4 circle fills each corner where their edges meet, at (8, 8), (56,
                    // 8), (8, 56) and (56, 56).
                    p.Box(8, 4, 56, 60, Color.white); p.Box(4, 8, 60, 56, Color.white);
                    p.Ellipse(8, 8, 4, 4, Color.white); p.Ellipse(56, 8, 4, 4, Color.white);
                    p.Ellipse(8, 56, 4, 4, Color.white); p.Ellipse(56, 56, 4, 4, Color.white);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Die:
                {
                    var p = new PixelCanvas(64, 64);
                    // Uses the same rounded-square scheme as Panel, inset 2 px more on each side:
                    // boxes 44 by 52 and 52 by 44, with corner circles at 10 and 54. The five Ink
                    // pips sit at x 22 and 42 on rows 22 and 42, plus one at the centre.
                    p.Box(10, 6, 54, 58, Color.white); p.Box(6, 10, 58, 54, Color.white);
                    p.Ellipse(10, 10, 4, 4, Color.white); p.Ellipse(54, 10, 4, 4, Color.white);
                    p.Ellipse(10, 54, 4, 4, Color.white); p.Ellipse(54, 54, 4, 4, Color.white);
                    p.Ellipse(22, 22, 4, 4, Ink); p.Ellipse(42, 22, 4, 4, Ink); p.Ellipse(32, 32, 4, 4, Ink);
                    p.Ellipse(22, 42, 4, 4, Ink); p.Ellipse(42, 42, 4, 4, Ink);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Snowball:
                {
                    var p = new PixelCanvas(64, 64);
                    // The base disc has radius 24. A paler radius-14 shade is offset 6 px in each
                    // axis toward (38, 26). After it come a white highlight and two tiny blue
                    // flecks.
                    p.Ellipse(32, 32, 24, 24, Rgb(0.95f, 0.97f, 1f));
                    p.Ellipse(38, 26, 14, 14, Rgb(0.84f, 0.9f, 0.98f));
                    p.Ellipse(24, 40, 6, 5, Color.white);
                    p.Ellipse(40, 44, 2, 2, Rgb(0.7f, 0.8f, 0.95f));
                    p.Ellipse(20, 24, 2, 2, Rgb(0.7f, 0.8f, 0.95f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Cow:
                {
                    var p = new PixelCanvas(64, 64);
                    p.Line(8, 34, 4, 20, 1.5f, Ink);          // tail
                    p.Line(20, 24, 20, 8, 3f, Color.white);   // horn
                    p.Line(42, 24, 42, 8, 3f, Color.white);
                    p.Ellipse(30, 34, 22, 14, Color.white);   // body
                    p.Ellipse(24, 36, 6, 5, Ink); p.Ellipse(36, 30, 5, 4, Ink); // spots
                    p.Tri(52, 46, 56, 56, 58, 46, Rgb(0.95f, 0.85f, 0.6f));     // udder hint
                    // The head centred at x 54 with radius 10 spans x 44 to 64, so it overlaps the
                    // body, which ends at x 52.
                    p.Ellipse(54, 38, 10, 9, Color.white);    // head
                    p.Ellipse(60, 35, 5, 4, Rgb(1f, 0.7f, 0.75f)); p.Ellipse(55, 42, 2, 2, Ink); // snout, eye
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Clock:
                {
                    var p = new PixelCanvas(64, 64);
                    // The face has radius 26 and the blue band runs from 21 to 24 inside it. The
                    // first hand runs 18 px straight along y. The second runs to (44, 26), dx 12
                    // and dy 6, about 13.4 px. The radius-3 hub covers where both hands start.
                    p.Ellipse(32, 32, 26, 26, Color.white);
                    p.Annulus(32, 32, 21, 24, Rgb(0.55f, 0.75f, 0.95f));
                    p.Line(32, 32, 32, 50, 2.2f, Ink);
                    p.Line(32, 32, 44, 26, 2.2f, Ink);
                    p.Ellipse(32, 32, 3, 3, Ink);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Clover:
                {
                    // green is used only by the stem. The four leaves have radius 11 and sit 8 px
                    // from the centre on each axis, so neighbouring leaves, 16 px apart, overlap
                    // by 6 px. The radius-5 disc covers the point where all four meet.
                    var green = Rgb(0.1f, 0.45f, 0.15f);
                    var p = new PixelCanvas(64, 64);
                    p.Line(32, 28, 38, 6, 2f, green);                          // stem
                    p.Ellipse(24, 40, 11, 11, Rgb(0.2f, 0.75f, 0.3f));
                    p.Ellipse(40, 40, 11, 11, Rgb(0.2f, 0.75f, 0.3f));
                    p.Ellipse(24, 24, 11, 11, Rgb(0.2f, 0.75f, 0.3f));
                    p.Ellipse(40, 24, 11, 11, Rgb(0.2f, 0.75f, 0.3f));
                    p.Ellipse(32, 32, 5, 5, Rgb(0.55f, 0.95f, 0.5f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Lighter:
                {
                    var p = new PixelCanvas(64, 64);
                    // The flame parts are issued before the body boxes. The dark box at y 40 to 46
                    // overlaps the flame's top, which begins at y 44. The body and base boxes
                    // share the edge at y 32, so no gap opens between them.
                    p.Tri(30, 44, 22, 52, 28, 62, Rgb(1f, 0.55f, 0.1f));       // flame
                    p.Tri(34, 44, 42, 52, 36, 62, Rgb(1f, 0.55f, 0.1f));
                    p.Ellipse(32, 52, 8, 10, Rgb(1f, 0.6f, 0.15f));
                    p.Ellipse(32, 51, 4, 6, Rgb(1f, 0.92f, 0.4f));
                    p.Box(18, 6, 46, 32, Rgb(0.75f, 0.78f, 0.85f));            // silver body
                    p.Box(18, 32, 46, 42, Rgb(0.55f, 0.58f, 0.66f));           // base
                    p.Box(28, 40, 36, 46, Rgb(0.4f, 0.42f, 0.5f));             // flame hole
                    p.Line(22, 10, 22, 28, 1.5f, Rgb(0.95f, 0.96f, 1f));       // highlight
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Fly:
                {
                    var p = new PixelCanvas(64, 64);
                    // The wings have alpha 0.85 and come first. Both red eyes at y 44 lie inside
                    // the body ellipse centred at (32, 42), which spans y 34 to 50.
                    p.Ellipse(18, 40, 13, 9, new Color(0.82f, 0.88f, 1f, 0.85f));
                    p.Ellipse(46, 40, 13, 9, new Color(0.82f, 0.88f, 1f, 0.85f));
                    p.Ellipse(32, 26, 11, 14, Rgb(0.16f, 0.12f, 0.12f));       // head
                    p.Ellipse(32, 42, 9, 8, Rgb(0.22f, 0.16f, 0.16f));         // body
                    p.Ellipse(28, 44, 3.2f, 3.2f, Rgb(1f, 0.2f, 0.2f));        // red compound eyes
                    p.Ellipse(36, 44, 3.2f, 3.2f, Rgb(1f, 0.2f, 0.2f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Bear:
                {
                    // brown is used once, for the body. The dark band box spans y 52 to 60 across
                    // both feet centres and is issued after them.
                    var brown = Rgb(0.55f, 0.35f, 0.18f);
                    var p = new PixelCanvas(64, 64);
                    p.Ellipse(16, 52, 9, 9, Rgb(0.45f, 0.28f, 0.14f));          // feet
                    p.Ellipse(48, 52, 9, 9, Rgb(0.45f, 0.28f, 0.14f));
                    p.Ellipse(32, 32, 24, 22, brown);                            // body
                    p.Ellipse(32, 24, 11, 8, Rgb(0.82f, 0.66f, 0.45f));          // light top of the head
                    p.Box(20, 52, 44, 60, Rgb(0.1f, 0.1f, 0.12f));               // dark band
                    p.Ellipse(23, 36, 4, 4, Color.white); p.Ellipse(41, 36, 4, 4, Color.white);  // eyes
                    p.Ellipse(23, 36, 2, 2, Ink); p.Ellipse(41, 36, 2, 2, Ink);
                    p.Ellipse(32, 26, 4, 3, Ink);                                // nose
                    p.Tri(26, 8, 38, 8, 32, 15, Rgb(0.8f, 0.1f, 0.15f));         // red triangle
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Anvil:
                {
                    var p = new PixelCanvas(64, 64);
                    // The three stacked boxes share edges at y 26 and y 40, so no gap opens
                    // between face, waist and base. The horn triangle starts at the base's right
                    // edge, x 54. The highlight box lies inside the base.
                    p.Box(10, 40, 54, 54, Rgb(0.32f, 0.34f, 0.4f));              // base
                    p.Tri(54, 42, 62, 46, 54, 50, Rgb(0.32f, 0.34f, 0.4f));      // horn
                    p.Box(24, 26, 42, 40, Rgb(0.28f, 0.3f, 0.36f));              // waist
                    p.Box(14, 14, 50, 26, Rgb(0.32f, 0.34f, 0.4f));              // face
                    p.Box(16, 44, 48, 48, Rgb(0.5f, 0.52f, 0.6f));               // highlight
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Axe:
                {
                    var p = new PixelCanvas(64, 64);
                    // The handle runs from y 6 to 58. The head ellipse spans x 28 to 60. The Cut
                    // region centred at (52, 44) with radii 9 by 8 spans x 43 to 61, over the
                    // head's right end.
                    p.Line(32, 6, 32, 58, 2.4f, Rgb(0.55f, 0.36f, 0.18f));       // handle
                    p.Ellipse(44, 44, 16, 13, Rgb(0.72f, 0.75f, 0.82f));         // head
                    p.Cut(52, 44, 9, 8);                                         // curved cut
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Crate:
                {
                    var p = new PixelCanvas(64, 64);
                    // The body is 44 by 40. The two 12-wide bars of the cross overlap in a 12 by
                    // 12 square at x 26 to 38, y 26 to 38. The lid slab is 52 wide, 4 px wider
                    // than the body on each side.
                    p.Box(10, 12, 54, 52, Color.white);                          // box body
                    p.Box(26, 18, 38, 46, Rgb(0.9f, 0.15f, 0.2f));               // red cross
                    p.Box(16, 26, 48, 38, Rgb(0.9f, 0.15f, 0.2f));
                    p.Box(6, 8, 58, 14, Rgb(0.8f, 0.82f, 0.9f));                 // lid slab
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Sentry:
                {
                    var p = new PixelCanvas(64, 64);
                    // Both legs start at y 6 and meet at (32, 28), inside the body ellipse that
                    // spans y 23 to 49. The barrel box runs from the body's centre x of 32 out to
                    // 58.
                    p.Line(20, 6, 32, 28, 2f, Rgb(0.3f, 0.32f, 0.4f));           // legs
                    p.Line(44, 6, 32, 28, 2f, Rgb(0.3f, 0.32f, 0.4f));
                    p.Ellipse(32, 36, 15, 13, Rgb(0.5f, 0.55f, 0.65f));
                    p.Box(32, 32, 58, 40, Rgb(0.25f, 0.27f, 0.34f));             // gun barrel
                    p.Ellipse(28, 38, 3, 3, Rgb(1f, 0.3f, 0.2f));                // red eye
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Rocket:
                {
                    var p = new PixelCanvas(64, 64);
                    // The body is 36 by 16. The nose base at x 46 spans y 22 to 42, 2 px past the
                    // body on each side, and its tip is at x 62. The fins are anchored on the
                    // body's corners (10, 24) and (10, 40).
                    p.Box(10, 24, 46, 40, Rgb(0.8f, 0.82f, 0.9f));               // body
                    p.Tri(46, 22, 46, 42, 62, 32, Rgb(0.9f, 0.15f, 0.2f));       // nose cone
                    p.Tri(10, 24, 2, 14, 18, 24, Rgb(0.9f, 0.15f, 0.2f));        // fins
                    p.Tri(10, 40, 2, 50, 18, 40, Rgb(0.9f, 0.15f, 0.2f));
                    p.Ellipse(28, 32, 4.5f, 4.5f, Rgb(0.4f, 0.75f, 1f));         // porthole
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Miku:
                {
                    var teal = Rgb(0.1f, 0.78f, 0.78f);
                    var p = new PixelCanvas(64, 64);
                    // Every paired element in this case is mirrored about x 32. The side ellipses
                    // sit at 9 and 55, the eyes at 26 and 38, the small boxes at 15 to 19 and 45
                    // to 49, and the ties at 7 and 57.
                    p.Ellipse(9, 22, 7, 22, teal);                               // left pigtail
                    p.Ellipse(55, 22, 7, 22, teal);                              // right pigtail
                    p.Ellipse(32, 38, 23, 20, teal);                             // hair back
                    p.Ellipse(32, 30, 15, 14, Rgb(1f, 0.89f, 0.82f));            // face
                    p.Tri(18, 40, 46, 40, 32, 28, teal);                         // fringe
                    p.Ellipse(26, 31, 2.6f, 3.6f, Rgb(0.05f, 0.55f, 0.6f));      // eyes
                    p.Ellipse(38, 31, 2.6f, 3.6f, Rgb(0.05f, 0.55f, 0.6f));
                    p.Ellipse(32, 24, 2, 1.2f, Rgb(0.9f, 0.4f, 0.45f));          // mouth
                    p.Box(15, 36, 19, 46, Rgb(0.2f, 0.2f, 0.25f));
                    p.Box(45, 36, 49, 46, Rgb(0.2f, 0.2f, 0.25f));
                    p.Ellipse(7, 44, 3.5f, 3.5f, Rgb(0.9f, 0.2f, 0.4f));         // pigtail ties
                    p.Ellipse(57, 44, 3.5f, 3.5f, Rgb(0.9f, 0.2f, 0.4f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Bomb:
                {
                    var p = new PixelCanvas(64, 64);
                    // The fuse runs from (32, 50) to (41, 59). The ball centred at (32, 28) with
                    // radius 21 spans y 7 to 49, and the cap box at y 46 to 53 covers the joint.
                    // The spark at (43, 60) sits just past the fuse end.
                    p.Line(32, 50, 41, 59, 2f, Rgb(0.6f, 0.42f, 0.2f));          // fuse
                    p.Ellipse(32, 28, 21, 21, Rgb(0.16f, 0.16f, 0.22f));
                    p.Box(26, 46, 38, 53, Rgb(0.55f, 0.58f, 0.66f));
                    p.Ellipse(24, 35, 6, 5, Rgb(0.5f, 0.52f, 0.62f));
                    p.Ellipse(43, 60, 4.5f, 4.5f, Rgb(1f, 0.72f, 0.2f));
                    p.Ellipse(32, 26, 7, 7, Rgb(0.9f, 0.15f, 0.15f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Pizza:
                {
                    var p = new PixelCanvas(64, 64);
                    // The slice apex is at (32, 6) and its base runs from x 10 to 54 at y 54. The
                    // crust box spans y 52 to 60, so it overlaps the base by 2 px and is 2 px
                    // wider on each side.
                    p.Tri(10, 54, 54, 54, 32, 6, Rgb(1f, 0.8f, 0.3f));           // slice
                    p.Box(8, 52, 56, 60, Rgb(0.85f, 0.55f, 0.2f));               // crust
                    p.Ellipse(27, 40, 5, 5, Rgb(0.85f, 0.15f, 0.15f));           // pepperonis
                    p.Ellipse(38, 34, 5, 5, Rgb(0.85f, 0.15f, 0.15f));
                    p.Ellipse(32, 22, 4, 4, Rgb(0.85f, 0.15f, 0.15f));
                    p.Ellipse(24, 48, 3, 3, Rgb(0.3f, 0.7f, 0.3f));
                    p.Ellipse(42, 47, 3, 3, Rgb(0.3f, 0.7f, 0.3f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Campfire:
                {
                    var p = new PixelCanvas(64, 64);
                    // Both log lines have their midpoint at (32, 16), so they cross exactly at the
                    // fire's centre line. The flame triangles and the ellipse centred at y 20 are
                    // issued on top of them.
                    p.Line(12, 10, 52, 22, 4f, Rgb(0.45f, 0.28f, 0.15f));        // crossed logs
                    p.Line(52, 10, 12, 22, 4f, Rgb(0.4f, 0.25f, 0.13f));
                    p.Tri(18, 18, 46, 18, 32, 60, Rgb(1f, 0.5f, 0.1f));          // orange flame
                    p.Tri(25, 18, 39, 18, 32, 44, Rgb(1f, 0.88f, 0.3f));         // yellow core
                    p.Ellipse(32, 20, 12, 8, Rgb(1f, 0.5f, 0.1f));
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Bird:
                {
                    var p = new PixelCanvas(64, 64);
                    // The body reaches x 48 and the head spans x 38 to 56, so the two overlap. The
                    // beak starts at the head's edge column, x 55.
                    p.Ellipse(30, 30, 18, 12, Color.white);                      // body
                    p.Ellipse(47, 38, 9, 9, Color.white);                        // head
                    p.Tri(55, 40, 63, 36, 55, 34, Rgb(1f, 0.7f, 0.2f));          // beak
                    p.Tri(12, 30, 2, 40, 2, 22, Color.white);                    // tail
                    p.Ellipse(28, 42, 12, 7, Rgb(0.85f, 0.9f, 1f));              // wing
                    p.Ellipse(49, 40, 2, 2, Ink);                                // dot eye
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Trap:
                {
                    var p = new PixelCanvas(64, 64);
                    p.Box(6, 8, 58, 18, Rgb(0.55f, 0.58f, 0.66f));               // steel base
                    // Six teeth are drawn for t = 0 to 5. Each base runs from 8 + 9t to 16 + 9t at
                    // y 18, with its tip at (12 + 9t, 40). For example, t = 0 gives 8 to 16 and t
                    // = 5 gives 53 to 61. The 8-wide bases step by 9, leaving 1 px gaps, and the
                    // last one ends 3 px past the steel box edge at x 58.
                    for (int t = 0; t < 6; t++)
                        p.Tri(8 + t * 9, 18, 12 + t * 9, 40, 16 + t * 9, 18, Color.white); // teeth
                    p.Ellipse(32, 14, 6, 6, Rgb(1f, 0.3f, 0.3f));                // indicator light
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                case Kind.Spike:
                {
                    var p = new PixelCanvas(64, 64);
                    // Eight triangles sit around a radius-14 disc: four on the axes with tips at 2
                    // and 62, and four diagonals with tips at 9 and 55. Every base corner lies
                    // within about 10.8 px of the centre, inside the disc.
                    p.Tri(32, 2, 40, 26, 24, 26, Color.white); p.Tri(32, 62, 40, 38, 24, 38, Color.white);
                    p.Tri(2, 32, 26, 40, 26, 24, Color.white); p.Tri(62, 32, 38, 40, 38, 24, Color.white);
                    p.Tri(9, 9, 28, 22, 22, 28, Color.white); p.Tri(55, 9, 42, 22, 36, 28, Color.white);
                    p.Tri(9, 55, 22, 36, 28, 42, Color.white); p.Tri(55, 55, 36, 36, 42, 42, Color.white);
                    p.Ellipse(32, 32, 14, 14, Color.white);
                    p.Outline(2, Ink);
                    return p.ToSprite();
                }
                default:
                {
                    // Any Kind without its own case, including an integer cast to Kind that names
                    // no member, gets a white radius-13 disc on a 32 by 32 canvas with no Outline.
                    // Get caches that fallback under the requested key like any other sprite.
                    var p = new PixelCanvas(32, 32); p.Ellipse(16, 16, 13, 13, Color.white);
                    return p.ToSprite();
                }
            }
        }
    }
}
