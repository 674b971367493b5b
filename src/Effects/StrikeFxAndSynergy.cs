/*
 * Schedules delayed sky strikes and scales their payoff by how many of the owner's cards share a
 * theme. StrikeFx.Create builds a strike object with per-mode timing and numbers, shows a
 * telegraph and plays a warning sound, while Launch sends the same parameters as a network event
 * instead. Each frame the strike tracks its target until lockAt, pulses rings and, for Cow and
 * Anvil, drops the prop. At delay it fires once and applies Combat.Blast scaled by Synergy.Mult,
 * which counts distinct card names containing theme keywords.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MildMayhem.Visuals;
using UnityEngine;

namespace MildMayhem.Effects
{
    // One delayed strike, four flavours:
    //  • Lightning: a telegraph follows the target, then a jagged bolt drops down with a spark burst and sound.
    //  • Sun: a wide beam from above with a fiery burst.
    //  • Anvil / Cow from Above: the prop falls from the sky with a spin, lands and explodes.
    // Every strike damages and knocks back through Combat.
    public sealed class StrikeFx : MonoBehaviour
    {
        /// <summary>
        /// The declaration order fixes the integer values that Launch writes into the event
        /// payload: Lightning 0, Cow 1, Sun 2, Anvil 3.
        /// </summary>
        public enum Mode { Lightning, Cow, Sun, Anvil }

        private Player owner, target;
        private Vector3 spot;
        private Mode mode;
        /// <summary>
        /// t is seconds since creation, delay is when the strike lands and lockAt is when tracking
        /// stops; flash counts down to the next pulse ring, and offset is the horizontal shift from
        /// the target kept while tracking.
        /// </summary>
        private float delay, lockAt, damage, radius, knock, t, flash, offset;
        private int cueId;
        private bool struck, locked;
        private GameObject cow;
        private GameObject marker;

        public static void Create(Player owner, Player target, Mode mode, float offsetX = 0f, int cue = 0)
        {
            if (target == null) return;
            GameObject go = new GameObject("mm_strike");
            StrikeFx f = go.AddComponent<StrikeFx>();
            f.owner = owner;
            f.target = target;
            f.mode = mode;
            f.offset = offsetX;
            f.cueId = cue;
            f.spot = target != null ? target.transform.position + new Vector3(offsetX, 0f, 0f) : go.transform.position;
            go.transform.position = f.spot;
            // Each mode sets its own timing and blast numbers; for example, Lightning tracks for
            // 0.65 s and lands at 1.0 s with radius 3.1, damage 28 and knockback 9.
            if (mode == Mode.Lightning)
            {
                f.delay = 1.0f; f.lockAt = 0.65f; f.damage = 28f; f.radius = 3.1f; f.knock = 9f;
            }
            else if (mode == Mode.Sun)
            {
                f.delay = 1.5f; f.lockAt = 1.0f; f.damage = 30f; f.radius = 4.5f; f.knock = 11f;
            }
            else if (mode == Mode.Anvil)
            {
                f.delay = 1.2f; f.lockAt = 0.8f; f.damage = 36f; f.radius = 2.7f; f.knock = 16f;
            }
            else
            {
                f.delay = 1.3f; f.lockAt = 0.85f; f.damage = Tuning.CowPct; f.radius = 3.9f; f.knock = 19f;
            }
            // The telegraph spans 2.1 times the radius and lasts the full delay; Lightning and Sun
            // show yellow, the falling props red.
            f.marker = Vfx.Telegraph(f.spot, mode == Mode.Lightning || mode == Mode.Sun ? Yellow : Red, f.radius * 2.1f, f.delay);
            if (mode == Mode.Cow)
                Sfx.Cue("cow_from_above", f.spot, 0.6f, 0.9f + UnityEngine.Random.value * 0.2f);
            else if (mode == Mode.Sun)
                Sfx.Cue("sun_beam", f.spot, 0.5f);
            else if (mode == Mode.Anvil)
                Sfx.Cue("anvil_drop", f.spot, 0.5f);
        }

        /// <summary>Sends the strike as a network event so every client plays the same slam.</summary>
        public static void Launch(Player owner, Player target, Mode mode, float offsetX = 0f, int cue = 0)
        {
            if (target == null) return;
            // The payload is mode, offset and cue joined by commas; the offset uses invariant
            // culture with up to two decimals so a comma decimal separator cannot split a field,
            // e.g. Anvil at offset 1.5 with cue 0 becomes 3,1.5,0.
            Net.Event(Net.EvStrike, owner, target, 0, ((int)mode).ToString() + "," + offsetX.ToString("0.##", CultureInfo.InvariantCulture) + "," + cue);
        }

        private void Update()
        {
            // Any exception is reported and the strike destroyed, so a broken strike does not
            // throw again on every frame.
            try { Step(); }
            catch (Exception e) { Guard.Report("strike", e); Destroy(gameObject); }
        }

        private void Step()
        {
            // After Strike runs the object lives another 0.1 s; this check keeps it from striking
            // twice in that window.
            if (struck) return;
            float dt = Time.deltaTime;
            t += dt;
            if (!locked)
            {
                if (target != null && GameApi.IsAlive(target))
                    spot = Vector3.Lerp(spot, target.transform.position + new Vector3(offset, 0f, 0f), 1f - Mathf.Exp(-14f * dt));
                if (t >= lockAt) locked = true;        // after the lock the telegraph holds still
            }
            if (marker != null) marker.transform.position = new Vector3(spot.x, spot.y - 0.3f, 0f);
            flash -= dt;
            if (flash <= 0f)
            {
                // Pulses speed up and tighten once locked: every 0.2 s at twice the radius before
                // the lock, every 0.1 s at 1.4 times after.
                flash = locked ? 0.1f : 0.2f;
                Vfx.Ring(spot, mode == Mode.Lightning || mode == Mode.Sun ? Yellow : Red, radius * (locked ? 1.4f : 2f), 0.2f);
            }
            if (mode == Mode.Cow || mode == Mode.Anvil)
            {
                float fall = delay - 0.55f;      // the prop begins its descent late, not as a permanent sky sign
                if (cow == null && t >= fall)
                    cow = Vfx.Spawn(spot + Vector3.up * 16f, mode == Mode.Cow ? Kind.Cow : Kind.Anvil, Color.white,
                        mode == Mode.Cow ? 3.6f : 2.6f, 310);
                if (cow != null)
                {
                    // k runs from 0 to 1 over the last 0.55 s, and squaring it makes the fall
                    // accelerate; with Anvil's delay of 1.2, the prop appears at 0.65 s and is a
                    // quarter of the way down at 0.925 s.
                    float k = Mathf.Clamp01((t - fall) / 0.55f);
                    cow.transform.position = Vector3.Lerp(spot + Vector3.up * 16f, spot + Vector3.up * 0.9f, k * k);
                    cow.transform.Rotate(0f, 0f, -240f * dt);
                }
            }

            if (t >= delay) Strike();
        }

        private void Strike()
        {
            struck = true;
            if (cow != null) Destroy(cow);
            Vector3 hit = spot + Vector3.down * 0.4f;
            if (mode == Mode.Lightning)
            {
                // a jagged rod from the sky: a yellow glow around a white-hot core
                Vector3 from = hit + new Vector3(1.5f, 15f, 0f);
                for (int i = 1; i <= 7; i++)
                {
                    // Each segment covers 1/(8-i) of the remaining distance, which splits the drop
                    // into seven equal vertical steps; the last step ends exactly on hit, while
                    // the others get a random sideways jitter.
                    Vector3 to = i == 7 ? hit : Vector3.Lerp(from, hit, 1f / (8 - i))
                        + new Vector3(UnityEngine.Random.Range(-1.3f, 1.3f), 0f, 0f);
                    Vfx.Beam(from, to, new Color(Yellow.r, Yellow.g, Yellow.b, 0.9f), 1.6f, 0.4f);
                    Vfx.Beam(from, to, new Color(1f, 1f, 1f, 0.95f), 0.6f, 0.3f);
                    from = to;
                }
                Vfx.Burst(hit, Kind.Star, Yellow, 18, 12f, 0.7f, 1.0f);
                Vfx.Ring(hit, Yellow, radius * 2.8f, 0.45f);
                Vfx.Ring(hit, Color.white, radius * 1.6f, 0.2f);
                ShakeFx.Kick(0.4f, 0.35f);
                Sfx.Cue(cueId == 1 ? "storm_caller" : "lightning_rod", hit, 0.8f);
                Fx.Pop(hit + Vector3.up * 1.5f, "ZAP!", Yellow);
            }
            else if (mode == Mode.Sun)
            {
                Vfx.Beam(hit + Vector3.up * 20f, hit, new Color(1f, 0.9f, 0.4f, 0.55f), 5f, 0.5f);
                Vfx.Beam(hit + Vector3.up * 20f, hit, new Color(1f, 1f, 0.8f, 0.95f), 2.2f, 0.4f);
                Vfx.Explosion(hit, radius * 0.7f, 1.1f);
                Vfx.Burst(hit, Kind.Flame, Color.white, 14, 9f, 0.8f, 1.5f, -2f);
                Sfx.Cue("sun_beam", hit, 0.8f, 1.2f);
                Fx.Pop(hit + Vector3.up * 1.6f, "SOLAR", new Color(1f, 0.9f, 0.4f));
            }
            else if (mode == Mode.Anvil)
            {
                Vfx.Explosion(hit, radius * 0.9f, 1.0f);
                Vfx.Burst(hit, Kind.Dot, new Color(0.45f, 0.47f, 0.55f), 12, 9f, 0.8f, 0.8f, 14f);
                Sfx.Cue("anvil_drop", hit, 0.8f, 1.2f);
                Fx.Pop(hit + Vector3.up * 1.6f, "CLANG!", new Color(0.8f, 0.82f, 0.9f));
            }
            else
            {
                // the cow lands in a white puff of dust
                Vfx.Explosion(hit, radius * 0.9f, 1.4f);
                Vfx.Burst(hit, Kind.Puff, new Color(0.95f, 0.95f, 0.95f, 0.9f), 12, 8f, 0.8f, 2f);
                Sfx.PlayAt(Snd.Impact, hit, 0.7f, 0.7f);
                Sfx.Cue("cow_from_above", hit, 0.6f, 1.25f, 0.05f);
                Fx.Pop(hit + Vector3.up * 1.6f, "MOO!", Color.white);
            }
            // point-blank cow landing is harder when both Sky and Explosive are doing work
            float mult = mode == Mode.Cow ? Synergy.Mult(owner, Theme.Sky, Theme.Explosive) : Synergy.Mult(owner, Theme.Sky);
            // Radius grows with the square root of the multiplier and damage grows linearly, so a
            // Sky multiplier of 1.2 turns Lightning's 3.1 radius and 28 damage into about 3.4 and
            // 33.6.
            Combat.Blast(owner, hit, radius * Mathf.Sqrt(mult), damage * mult, knock, 0.5f);

            if (marker != null) Destroy(marker);
            Destroy(gameObject, 0.1f);
        }

        private static readonly Color Yellow = new Color(1f, 0.95f, 0.4f);
        private static readonly Color Red = new Color(1f, 0.35f, 0.3f);
    }

    // Theme awareness: each extra card of a theme adds a little payoff. Cheap enough to read at hit time.
    internal static class Synergy
    {
        /// <summary>
        /// Keywords are lowercase substrings matched against lowercased card names, so a short key
        /// such as fire also matches any longer name containing it; a name can count toward several
        /// themes.
        /// </summary>
        private static readonly Dictionary<Theme, string[]> Keys = new Dictionary<Theme, string[]>
        {
            { Theme.Sky, new[] { "hailstorm", "sun beam", "anvil drop", "tesla coil", "toxic rain", "sky is falling", "cow from above", "lightning rod", "storm caller", "zap", "thunder", "lightning", "meteor" } },
            { Theme.Explosive, new[] { "air strike", "rocket launcher", "last gift", "sky is falling", "cow from above", "ticking time bomb", "firework", "traps", "singularity", "mine layer", "explosive", "bomb", "implode" } },
            { Theme.Swarm, new[] { "sentry gun", "vampire bat", "freddy", "bee swarm", "meeseeks", "poke ball", "rubber duck", "pinata", "swarm", "homing", "drone" } },
            { Theme.Fire, new[] { "fire orbit", "sun beam", "lighter", "campfire", "brimstone", "fire", "flame", "burn", "napalm" } },
            { Theme.Luck, new[] { "blackjack", "monopoly", "durak", "coin flip", "clover", "slot machine", "dead man", "d100", "pirate", "luck", "dice", "gambl" } },
            { Theme.Mobility, new[] { "marathon runner", "bunny hop", "featherweight", "energy drink", "banana", "moon boots", "running start", "jump", "teleport", "float", "fast" } },
            { Theme.Guard, new[] { "second wind", "smoke screen", "time bubble", "thick skin", "anchor", "pocket watch", "packed lunch", "medic drop", "grudge", "panic button", "bullet eater", "time bubble", "campfire", "master sword", "nova block", "last stand", "iron will", "tank", "defender", "shield", "huge", "pristine" } },
            { Theme.Multishot, new[] { "hatsune miku", "triple tap", "spiral burst", "cluster shot", "shrapnel", "sneezing fit", "party popper", "echo chamber", "buckshot", "burst", "barrage", "twin", "shotgun" } },
        };

        public static int Count(Player p, Theme t)
        {
            CharacterData d = p != null ? p.GetComponent<CharacterData>() : null;
            if (d == null || d.currentCards == null) return 0;
            // Only themes listed in Keys can be counted; any other theme makes the dictionary
            // indexer throw. Names go into a set, so duplicate copies of a card count once, and
            // the break stops testing a name after its first matching key.
            string[] keys = Keys[t]; HashSet<string> names = new HashSet<string>();
            foreach (CardInfo c in d.currentCards)
            {
                if (c == null || string.IsNullOrEmpty(GameApi.CardName(c))) continue;
                string n = GameApi.CardName(c).ToLowerInvariant();
                for (int i = 0; i < keys.Length; i++)
                {
                    if (!n.Contains(keys[i])) continue;
                    names.Add(n); break;
                }
            }
            return names.Count;
        }
        /// <summary>
        /// The first themed card earns nothing; each further card counts as one extra.
        /// </summary>
        public static int Extra(Player p, Theme t) { return Mathf.Max(0, Count(p, t) - 1); }
        /// <summary>
        /// Each extra adds 0.1, capped at 0.35, so four Sky cards give 1.3 and five or more give
        /// 1.35.
        /// </summary>
        public static float Mult(Player p, Theme t) { return 1f + Mathf.Min(0.35f, 0.1f * Extra(p, t)); }
        /// <summary>
        /// The two theme multipliers are multiplied together and capped at 1.6, so 1.35 times 1.35
        /// (about 1.82) is cut to 1.6.
        /// </summary>
        public static float Mult(Player p, Theme a, Theme b) { return Mathf.Min(1.6f, Mult(p, a) * Mult(p, b)); }

        // Card lookup by name fragment, so pairings can be rewarded without direct references.
        public static bool Has(Player p, string part)
        {
            CharacterData d = p != null ? p.GetComponent<CharacterData>() : null;
            if (d == null || d.currentCards == null) return false;
            foreach (CardInfo c in d.currentCards)
            {
                if (c == null || string.IsNullOrEmpty(GameApi.CardName(c))) continue;
                // The match is case-sensitive against the lowercased name, so part must be
                // lowercase to ever match.
                if (GameApi.CardName(c).ToLowerInvariant().Contains(part)) return true;
            }
            return false;
        }
    }
}
