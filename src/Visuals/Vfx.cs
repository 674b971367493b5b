using System.Collections.Generic;
using MildMayhem.Effects;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MildMayhem.Visuals
{
    // The game's effect vocabulary: self-destroying sprite particles drawn above the game's own layers.
    internal static class Vfx
    {
        // Set when the application is going down, so nothing spawns into a half-destroyed scene on the way out.
        public static bool Quitting;
        // True when effects are switched off (always when quitting): every public method below checks this first.
        public static bool Off => Quitting || !Plugin.EffectsOn;
        /// <summary>
        /// Starts below any real frame count, so the very first skin ever spawned still gets its
        /// muzzle flash.
        /// </summary>
        private static int lastMuzzleFrame = -1;

        /// <summary>
        /// Builds the sprite only, with z flattened to 0 and scale at half of size (size 2 gives
        /// scale 1). It neither checks Off nor adds a lifetime, so the caller must attach something
        /// that destroys it.
        /// </summary>
        public static GameObject Spawn(Vector3 pos, Kind kind, Color tint, float size, int order)
        {
            GameObject go = new GameObject("mm_fx")
            {
                transform = { position = new Vector3(pos.x, pos.y, 0f), localScale = Vector3.one * (size * 0.5f) }
            };
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = SpriteBank.Get(kind);
            sr.color = tint;
            sr.sortingOrder = order; // far above the game's bullet layers so effects draw on top
            return go;
        }

        // A scatter of individually-sized, individually-paced particles — the basic "explosion debris".
        public static void Burst(Vector3 pos, Kind kind, Color tint, int count, float speed, float life, float size, float gravity = 0f)
        {
            if (Off) { return; }
            // A count of zero or less spawns nothing.
            for (int i = 0; i < count; i++)
            {
                float a = Random.value * Mathf.PI * 2f;            // random direction
                // Speed varies 0.4–1.2×, size 0.6–1.4× and life 0.7–1.3× of the given values; spin
                // is up to ±180 degrees per second.
                float sp = speed * (0.4f + Random.value * 0.8f);   // randomized speed keeps the burst looking organic not uniform
                float sz = size * (0.6f + Random.value * 0.8f);
                Spawn(pos, kind, tint, sz, 300).AddComponent<Particle>()
                    .Init(new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * sp, gravity, life * (0.7f + Random.value * 0.6f), 0f, (Random.value - 0.5f) * 360f);
            }
        }

        public static void Ring(Vector3 pos, Color tint, float size, float life)
        {
            if (Off) { return; }
            // Starts at a tenth of size and grows to half of it, e.g. size 4 goes from scale 0.4
            // to 2.
            Spawn(pos, Kind.Ring, tint, size * 0.2f, 295).AddComponent<Particle>().Init(Vector2.zero, 0f, life, size * 0.5f, 0f);
        }

        // The skin map: every bullet that currently has a visible skin, mapped to its skin sprite.
        private static readonly Dictionary<Transform, SpriteRenderer> Skins = new Dictionary<Transform, SpriteRenderer>();

        // Spawns a sprite that follows the bullet: optionally hides the bullet's own sprites (replace), adds an optional soft halo,
        // a muzzle flash for the first skin of a frame, and a SkinFx component that follows, spins, trails and bursts when the bullet dies.
        public static GameObject Skin(GameObject bullet, Kind kind, Color tint, float size, float spin = 0f, float rot = 0f, Kind trailKind = Kind.Dot, Color? trailTint = null, float trailSize = 0.4f, Kind burstKind = Kind.Star, Color? burstTint = null, int burstCount = 4, bool glow = true, bool replace = false)
        {
            // Returns null when there is no bullet or effects or skins are off, so callers must
            // null-check the result.
            if (bullet == null || Off || !Plugin.SkinsOn) { return null; }
            if (replace) // hide whichever renderers the bullet uses
            {
                // Includes inactive children, so renderers that switch on later stay hidden too.
                var rends = bullet.GetComponentsInChildren<SpriteRenderer>(true);
                for (int i = 0; i < rends.Length; i++) { rends[i].enabled = false; }
            }
            GameObject skin = new GameObject("mm_skin");
            skin.transform.position = new Vector3(bullet.transform.position.x, bullet.transform.position.y, 0f);
            skin.transform.localScale = Vector3.one * (size * 0.5f);
            SpriteRenderer sr = skin.AddComponent<SpriteRenderer>();
            sr.sprite = SpriteBank.Get(kind);
            sr.color = tint;
            sr.sortingOrder = 280; // above bullets, below particles
            if (glow)
            {
                GameObject g = new GameObject("mm_glow");
                g.transform.SetParent(skin.transform, false);
                // The glow is a child, so it follows and scales with the skin at 2.2 times its
                // size, drawn just beneath it.
                g.transform.localScale = Vector3.one * 2.2f;
                SpriteRenderer gsr = g.AddComponent<SpriteRenderer>();
                gsr.sprite = SpriteBank.Get(Kind.Puff);
                gsr.color = new Color(tint.r, tint.g, tint.b, 0.35f);
                gsr.sortingOrder = 275;
            }
            if (Time.frameCount != lastMuzzleFrame) // subtle muzzle flash only for the first skin spawned this frame, so multi-shot volleys don't stack flashes
            {
                lastMuzzleFrame = Time.frameCount;
                Vector3 p = bullet.transform.position;
                Burst(p, Kind.Star, tint, 3, 5f, 0.25f, 0.45f);
                Ring(p, new Color(tint.r, tint.g, tint.b, 0.8f), 1.6f, 0.2f);
            }
            SkinFx fx = skin.AddComponent<SkinFx>();
            RegisterSkin(bullet.transform, skin.GetComponent<SpriteRenderer>());
            fx.Follow = true;
            fx.Target = bullet.transform;
            fx.Spin = spin;
            fx.BaseRot = rot;
            fx.HasTrail = true; fx.TrailKind = trailKind; fx.TrailTint = trailTint ?? tint; fx.TrailSize = trailSize;
            // With burstCount at zero, BurstCount stays 0 and the skin leaves no burst when the
            // bullet dies.
            if (burstCount > 0) { fx.BurstKind = burstKind; fx.BurstTint = burstTint ?? tint; fx.BurstCount = burstCount; }
            return skin;
        }

        // Registers a bullet's skin in the map above, sweeping out stale entries when it has grown big.
        private static void RegisterSkin(Transform bullet, SpriteRenderer sr)
        {
            if (bullet == null || sr == null) { return; }
            // Only sweeps past 300 entries. Destroyed bullets and skins compare equal to null in
            // Unity, so they are found here; keys are collected first because removing during the
            // foreach would throw.
            if (Skins.Count > 300) // sweep dead bullets now and then
            {
                var stale = new List<Transform>();
                foreach (KeyValuePair<Transform, SpriteRenderer> kv in Skins) { if (kv.Key == null || kv.Value == null) { stale.Add(kv.Key); } }
                foreach (Transform t in stale) { Skins.Remove(t); }
            }
            Skins[bullet] = sr;
        }

        public static SpriteRenderer SkinOf(Transform bullet)
        {
            SpriteRenderer sr;
            return bullet != null && Skins.TryGetValue(bullet, out sr) ? sr : null;
        }

        // A bolt sprite stretched between two points that thins and fades.
        public static void Beam(Vector3 from, Vector3 to, Color tint, float thickness, float life)
        {
            if (Off) { return; }
            Vector3 d = to - from;
            float len = d.magnitude;
            // Endpoints closer than 0.1 draw nothing.
            if (len < 0.1f) { return; }
            GameObject go = Spawn((from + to) * 0.5f, Kind.Bolt, tint, 2f, 285);
            // Overrides Spawn's scale: x follows the length (len 2.75 gives 2), y is the thickness
            // that LaserFx then animates.
            go.transform.localScale = new Vector3(len / 1.375f, thickness, 1f);
            go.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
            go.AddComponent<LaserFx>().Init(life, thickness);
        }

        // Burst + ring + camera shake in one call — the "things just exploded" cue, with size/power scaling so small and big blasts feel different.
        public static void Explosion(Vector3 pos, float radius, float power = 1f, bool sound = true)
        {
            if (Off) { return; }
            // At power 1 this gives 22 flames, 12 smoke puffs, 18 stars, 12 dots and a shake of
            // 0.52 for 0.55 s; at power 2, 30 flames and a 0.82 shake.
            power = Mathf.Clamp(power, 0.4f, 2f);
            Spawn(pos, Kind.Puff, new Color(1f, 0.95f, 0.8f, 0.95f), radius * 0.5f, 312).AddComponent<Particle>().Init(Vector2.zero, 0f, 0.16f, radius * 0.55f, 0f); // brief hot core flash
            Spawn(pos, Kind.Puff, new Color(1f, 0.55f, 0.2f, 0.85f), radius * 0.4f, 308).AddComponent<Particle>().Init(Vector2.zero, 0f, 0.35f, radius * 0.75f, 0f); // fast-expanding fireball shell
            // Negative gravity makes flames and smoke rise; the stars and dots below fall.
            Burst(pos, Kind.Flame, Color.white, Mathf.RoundToInt(14f + 8f * power), 5f + radius * 2f, 0.7f, 1.4f + 0.3f * radius, -1.5f);
            Burst(pos, Kind.Puff, new Color(0.28f, 0.26f, 0.26f, 0.85f), Mathf.RoundToInt(8f + 4f * power), 2.5f + radius, 1.3f, 2f + 0.3f * radius, -1.2f);
            Burst(pos, Kind.Star, new Color(1f, 0.8f, 0.3f), Mathf.RoundToInt(12f + 6f * power), 10f + radius * 2.5f, 0.6f, 0.9f, 9f);
            Burst(pos, Kind.Dot, new Color(0.25f, 0.2f, 0.18f), Mathf.RoundToInt(8f + 4f * power), 8f + radius * 2f, 0.9f, 0.7f, 16f); // harder falling dots
            Ring(pos, new Color(1f, 0.6f, 0.2f, 0.9f), radius * 2.6f, 0.5f);
            Ring(pos, new Color(1f, 1f, 0.9f, 0.9f), radius * 1.5f, 0.25f);
            Ring(pos, new Color(0.9f, 0.4f, 0.15f, 0.5f), radius * 3.6f, 0.75f); // wide slow air ripple
            ShakeFx.Kick(0.22f + 0.30f * power, 0.35f + 0.2f * power);
            if (sound) { Sfx.Explosion(pos, power); }
        }

        // An attention telegraph: a ring that swells in and throbs, then goes — the "something's about to happen" flash.
        // Returns the visual so a caller can reposition/recolor it while it lives; it cleans itself up after `life`.
        public static GameObject Telegraph(Vector3 pos, Color tint, float size, float life)
        {
            // Returns null when effects are off.
            if (Off) { return null; }
            GameObject go = Spawn(pos, Kind.Ring, tint, size * 0.5f, 296);
            go.AddComponent<PulseRing>().Init(life, size * 0.5f, tint);
            return go;
        }

        // A bullet trail: an invisible follower that drops fading sparkles along the bullet's path.
        public static void Trail(GameObject bullet, Kind kind, Color tint, float size)
        {
            if (bullet == null || Off) { return; }
            // The trail follower has no sprite of its own and no burst, and is not entered in the
            // skin map.
            SkinFx fx = new GameObject("mm_trail") { transform = { position = bullet.transform.position } }.AddComponent<SkinFx>();
            fx.Follow = true;
            fx.Target = bullet.transform;
            fx.HasTrail = true;
            fx.TrailKind = kind;
            fx.TrailTint = tint;
            fx.TrailSize = size;
        }
    }
}
