/*
 * Standalone visuals, each animated by its own Update: a coin that flies up, spins and lands on a
 * given face; a three-reel slot display that settles left to right onto given icons; and a
 * hue-cycling tint. There is also a camera shake that offsets the camera just before culling and
 * puts it back after rendering. The last is a player aura whose size, alpha and beat follow a
 * Level value. The coin, slot and shake entry points return early when effects are off, and the
 * aura hides itself in that case.
 */
using UnityEngine;

namespace MildMayhem.Visuals
{
    // A flipping coin that lands heads or tails.
    internal sealed class CoinFlipFx : MonoBehaviour
    {
        private static readonly Color Gold = new Color(1f, 0.88f, 0.3f), Gray = new Color(0.62f, 0.65f, 0.74f);
        private bool heads, landed;
        private Vector3 origin;
        private float t;
        private SpriteRenderer sr;

        public static void Spawn(Vector3 pos, bool heads)
        {
            if (Vfx.Off) { return; }
            // Vfx.Spawn halves the size, so 2.2 gives the 1.1 scale that Update keeps. The coin
            // starts 1.2 units above pos, which is where its flight arc begins.
            GameObject go = Vfx.Spawn(pos + Vector3.up * 1.2f, Kind.Coin, Gold, 2.2f, 320);
            CoinFlipFx c = go.AddComponent<CoinFlipFx>();
            // origin keeps the unraised position, and Update adds the 1.2 back each frame.
            c.heads = heads; c.origin = pos; c.sr = go.GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            t += Time.deltaTime;
            float up = Mathf.Clamp01(t / 1.1f);
            // The flight arc lasts 1.1 seconds. Height above origin is 1.2 + 2.6·sin(πt/1.1): it
            // peaks at 3.8 at t=0.55 and returns to 1.2, where the clamp then holds it.
            transform.position = new Vector3(origin.x, origin.y + 1.2f + 2.6f * Mathf.Sin(up * Mathf.PI), 0f);
            if (t < 1.1f)
            {
                float k = Mathf.Cos(t * 18f); // spin = swinging the sprite's X scale
                // Squeezing X by |cos 18t| fakes the flip, and the 0.08 floor keeps the coin
                // visible when it is edge-on.
                transform.localScale = new Vector3(1.1f * Mathf.Max(0.08f, Mathf.Abs(k)), 1.1f, 1f);
                // The sign of the cosine picks which face shows during the spin.
                sr.color = k > 0f ? Gold : Gray;
            }
            else
            {
                transform.localScale = new Vector3(1.1f, 1.1f, 1f);
                sr.color = heads ? Gold : Gray;
                // This branch runs every frame until 2.4 seconds, so the flag keeps the result
                // burst and text to a single firing.
                if (!landed)
                {
                    landed = true;
                    Vector3 p = transform.position;
                    if (heads) { Vfx.Burst(p, Kind.Star, Gold, 10, 8f, 0.6f, 0.8f); Vfx.Ring(p, Gold, 6f, 0.5f); Fx.Pop(p + Vector3.up * 1.2f, "REVIVED!", Gold); }
                    else { Vfx.Burst(p, Kind.Puff, Gray, 6, 3f, 0.6f, 1.2f); Fx.Pop(p + Vector3.up * 1.2f, "tails...", Gray); }
                }
            }
            // The coin rests about 1.3 seconds showing its result before removal.
            if (t > 2.4f) { Destroy(gameObject); }
        }
    }

    // A three-reel slot machine. Reels spin then settle to the result.
    internal sealed class SlotFx : MonoBehaviour
    {
        /// <summary>
        /// These are also each reel's starting sprite and the pool that spinning reels draw from.
        /// </summary>
        private static readonly Kind[] Icons = { Kind.Seven, Kind.Cherry, Kind.Lemon }; // the reel icon sprites
        private readonly SpriteRenderer[] reels = new SpriteRenderer[3];
        private readonly Kind[] result = new Kind[3];
        /// <summary>
        /// Icons are spawned as separate root objects, not as children of the panel, so they are
        /// kept here for explicit removal.
        /// </summary>
        private readonly GameObject[] parts = new GameObject[3];
        private float t, tick;

        public static void Spawn(Vector3 pos, Kind a, Kind b, Kind c)
        {
            if (Vfx.Off) { return; }
            Vector3 at = pos + Vector3.up * 2.8f;
            // The panel floats 2.8 units above pos and is stretched to 2.3 by 0.9. Icons sit at x
            // offsets -1.3, 0 and 1.3.
            GameObject panel = Vfx.Spawn(at, Kind.Panel, new Color(0.16f, 0.14f, 0.22f, 0.95f), 2f, 330);
            panel.transform.localScale = new Vector3(2.3f, 0.9f, 1f);
            SlotFx fx = panel.AddComponent<SlotFx>();
            fx.result[0] = a;
            fx.result[1] = b;
            fx.result[2] = c;
            for (int i = 0; i < 3; i++)
            {
                GameObject icon = Vfx.Spawn(at + new Vector3((i - 1) * 1.3f, 0f, 0f), Icons[i], Color.white, 1.3f, 335);
                fx.parts[i] = icon;
                fx.reels[i] = icon.GetComponent<SpriteRenderer>();
            }
        }

        private void Update()
        {
            t += Time.deltaTime;
            tick -= Time.deltaTime;
            // Every 0.07 seconds, each reel shows a random icon until its stop time of 0.6 + 0.3i
            // seconds (0.6, 0.9 or 1.2), then shows its result. This makes the reels stop left to
            // right, and each result appears on the first tick after its stop time.
            if (tick <= 0f) { tick = 0.07f; for (int i = 0; i < 3; i++) { reels[i].sprite = SpriteBank.Get(t < 0.6f + 0.3f * i ? Icons[Random.Range(0, Icons.Length)] : result[i]); } }
            if (t < 2.3f) { return; }
            // Destroying only the panel would leave the icons behind.
            for (int i = 0; i < 3; i++) { if (parts[i] != null) { Destroy(parts[i]); } }
            Destroy(gameObject);
        }
    }

    // Rainbow color-cycle for any sprite it is attached to.
    internal sealed class RainbowTint : MonoBehaviour
    {
        private SpriteRenderer sr;
        /// <summary>
        /// The hue wraps 1.5 times per second. The renderer is looked up again each frame until one
        /// exists.
        /// </summary>
        private void Update() { if (sr == null) { sr = GetComponent<SpriteRenderer>(); } if (sr != null) { sr.color = Color.HSVToRGB(Time.time * 1.5f % 1f, 0.7f, 1f); } }
    }

    // A short camera shake on big blasts. Applies an offset before the camera renders and restores it after, so it never compounds.
    internal sealed class ShakeFx : MonoBehaviour
    {
        /// <summary>
        /// dur starts above t, so the first Kick treats the shake as in progress with zero
        /// amplitude and keeps nothing from it.
        /// </summary>
        private float amp, dur = 0.01f, t;
        private Vector3 saved;
        private bool applied;

        // Shakes the main camera, or the last camera in the scene when there is no main one.
        public static void Kick(float amplitude, float duration)
        {
            if (Vfx.Off) { return; }
            Camera cam = Camera.main;
            if (cam == null) { Camera[] all = Camera.allCameras; if (all.Length == 0) { return; } cam = all[all.Length - 1]; }
            ShakeFx s = cam.GetComponent<ShakeFx>();
            // One component per camera is reused, so overlapping kicks merge instead of stacking
            // offsets.
            if (s == null) { s = cam.gameObject.AddComponent<ShakeFx>(); }
            // Example: amp 0.5 over 0.4 seconds, kicked again at t=0.1, leaves 0.375. A new kick
            // of 0.3 then keeps 0.375, while a kick of 0.6 replaces it.
            float left = s.t < s.dur ? s.amp * (1f - s.t / s.dur) : 0f; // keep most of an in-progress shake
            s.amp = Mathf.Max(left, amplitude);
            // The timer restarts, so the merged amplitude decays over the new duration, which is
            // at least 0.05 seconds.
            s.dur = Mathf.Max(0.05f, duration);
            s.t = 0f;
        }

        private void Update()
        {
            // Unscaled time lets the shake run out even when the time scale is zero.
            t += Time.unscaledDeltaTime;
            // Zero amplitude turns off the offset in OnPreCull until the next Kick.
            if (t >= dur) { amp = 0f; }
        }

        private void OnPreCull()
        {
            if (amp <= 0f) { return; }
            saved = transform.position;
            applied = true;
            // k falls linearly from 1 to 0, so halfway through, the offset on each axis is at most
            // half the amplitude.
            float k = 1f - Mathf.Clamp01(t / dur);
            transform.position = saved + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * amp * k;
        }

        private void OnPostRender()
        {
            // Restores only when this render applied an offset, putting the camera back at the
            // position saved before culling.
            if (!applied) { return; }
            applied = false;
            transform.position = saved;
        }
    }

    // A colored aura around a player that swells with its charge level.
    internal sealed class ChargeAura : MonoBehaviour
    {
        public float Level; // 0..1
        private Player owner;
        private Color tint;
        private SpriteRenderer ring, glow;
        private float sparkle;

        public static ChargeAura Create(Player owner, Color tint)
        {
            GameObject go = new GameObject("mm_aura");
            go.transform.position = owner.transform.position;
            ChargeAura a = go.AddComponent<ChargeAura>();
            a.owner = owner;
            a.tint = tint;
            // The ring sorts above the soft glow (262 versus 258).
            a.ring = MakePart(go.transform, Kind.Ring, 262);
            a.glow = MakePart(go.transform, Kind.Puff, 258);
            return a;
        }

        private static SpriteRenderer MakePart(Transform parent, Kind kind, int order)
        {
            GameObject go = new GameObject("mm_aura_part");
            go.transform.SetParent(parent, false);
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = SpriteBank.Get(kind);
            sr.sortingOrder = order;
            return sr;
        }

        private void Update()
        {
            // The aura removes itself once its owner object is destroyed.
            if (owner == null) { Destroy(gameObject); return; }
            // The aura hides, rather than being destroyed, when effects are off, Level is 0.02 or
            // below, or the owner is not alive. It shows again once these clear.
            bool show = !Vfx.Off && Level > 0.02f && GameApi.IsAlive(owner);
            ring.enabled = show; glow.enabled = show;
            if (!show) { return; }

            Vector3 pos = owner.transform.position;
            transform.position = new Vector3(pos.x, pos.y, 0f);
            // A Level of 0.999 or more counts as full, which gives a faster beat, a fixed glow
            // alpha of 0.40, and sparkles.
            bool full = Level >= 0.999f;
            float beat = 1f + 0.12f * Mathf.Sin(Time.time * (full ? 12f : 4f));
            // Example at Level 0.5, before the ±12% beat: the ring has scale 1.85 and alpha 0.525,
            // and the glow has scale 3.0 and alpha 0.175.
            ring.transform.localScale = Vector3.one * ((1.4f + 0.9f * Level) * beat);
            glow.transform.localScale = Vector3.one * ((2.2f + 1.6f * Level) * beat);
            ring.color = new Color(tint.r, tint.g, tint.b, 0.25f + 0.55f * Level);
            glow.color = new Color(tint.r, tint.g, tint.b, full ? 0.40f : 0.10f + 0.15f * Level);

            // extra sparkles when fully charged
            if (!full) { return; }
            sparkle -= Time.deltaTime;
            if (sparkle > 0f) { return; }
            sparkle = 0.15f;
            // One star every 0.15 seconds, at a random offset in a box that reaches higher above
            // the player than below.
            Vector3 jitter = new Vector3(Random.Range(-1.4f, 1.4f), Random.Range(-1.2f, 1.6f), 0f);
            Vfx.Burst(transform.position + jitter, Kind.Star, tint, 1, 1.5f, 0.5f, 0.4f);
        }
    }
}
