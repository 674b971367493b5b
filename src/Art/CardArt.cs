/*
 * Builds one UI object per card id that shows the card's picture. The picture comes from numbered
 * PNG frames, read from embedded resources or, failing that, from a Cards folder under the asset
 * directory. Get wraps the frames in a stretched Image under a hidden, persistent holder and
 * caches the result, so later calls return that same object. With animation on and two or more
 * frames, FrameAnimator crossfades between the frames and sways the art.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace MildMayhem.Art
{
    internal static class CardArt
    {
        /// <summary>
        /// A failed load is not stored, so a missing id is retried, and warned about, on every
        /// call.
        /// </summary>
        private static readonly Dictionary<string, GameObject> Cache = new Dictionary<string, GameObject>();
        private static GameObject holder;
        /// <summary>
        /// Static, so the resource-count and folder diagnostic is logged at most once per session,
        /// however many ids fail.
        /// </summary>
        private static bool reported;

        /// <summary>
        /// The holder is inactive and survives scene loads, so cached art stays alive but is not
        /// drawn or updated while parented here.
        /// </summary>
        private static Transform Holder()
        {
            if (holder == null)
            {
                holder = new GameObject("MildMayhem_ArtHolder");
                holder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(holder);
            }
            return holder.transform;
        }

        /// <summary>
        /// Embedded resources win over loose files. Returns null when neither exists, and a null
        /// stream in using simply falls through to the file lookup.
        /// </summary>
        private static byte[] ReadFrame(string name)
        {
            using (Stream stream = typeof(CardArt).Assembly.GetManifestResourceStream("Cards." + name))
            {
                if (stream != null)
                {
                    var buffer = new MemoryStream();
                    stream.CopyTo(buffer);
                    return buffer.ToArray();
                }
            }
            string path = Path.Combine(Path.Combine(Plugin.AssetDir, "Cards"), name);
            if (!File.Exists(path))
                return null;
            return File.ReadAllBytes(path);
        }

        public static GameObject Get(string id)
        {
            GameObject cached;
            // Unity's null check treats a destroyed cached object as null, so it is rebuilt
            // instead of being returned dead.
            if (Cache.TryGetValue(id, out cached) && cached != null)
                return cached;

            var sprites = new List<Sprite>();
            // Reads id_0.png up to id_15.png and stops at the first missing or undecodable frame,
            // so with files 0, 1 and 3 only two frames load.
            for (int i = 0; i < 16; i++)
            {
                byte[] bytes = ReadFrame(id + "_" + i + ".png");
                if (bytes == null)
                    break;
                // LoadImage replaces the 2x2 placeholder size with the PNG's own dimensions.
                var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                texture.filterMode = FilterMode.Bilinear;
                if (!ImageConversion.LoadImage(texture, bytes))
                {
                    Plugin.Log.LogWarning("Could not decode frame " + i + " of " + id);
                    break;
                }
                sprites.Add(Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f));
            }

            if (sprites.Count == 0)
            {
                Plugin.Log.LogWarning("No art frames found for " + id);
                if (!reported)
                {
                    reported = true;
                    Plugin.Log.LogWarning("Embedded resources: " + typeof(CardArt).Assembly.GetManifestResourceNames().Length + ", asset folder: " + Plugin.AssetDir);
                }
                return null;
            }

            // Full anchors with zero offsets make the art fill whatever parent rect it ends up in.
            var art = new GameObject("MildMayhem_Art_" + id, typeof(RectTransform));
            art.transform.SetParent(Holder(), false);
            var rect = (RectTransform)art.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            var image = art.AddComponent<Image>();
            image.sprite = sprites[0];
            image.preserveAspect = true;
            image.raycastTarget = false;
            if (Plugin.AnimatedArt && sprites.Count > 1)
                art.AddComponent<FrameAnimator>().Setup(image, sprites.ToArray(), 2.4f);

            Cache[id] = art;
            Plugin.Log.LogInfo("Card art ready: " + id + " (" + sprites.Count + " frames)");
            return art;
        }
    }

    internal sealed class FrameAnimator : MonoBehaviour
    {
        private Image image;
        private Image overlay;
        private Sprite[] frames;
        private float fps;
        private float phase;
        private float bob;
        private float tilt;
        private float breathe;
        private Vector3 basePos;

        public void Setup(Image img, Sprite[] sprites, float framesPerSecond)
        {
            image = img;
            frames = sprites;
            fps = framesPerSecond;
            // Randomised per instance so copies on screen move out of step: phase up to about 2π,
            // bob 3 to 8 units, tilt 1.2 to 2.8 degrees, breathe 2.5% to 5.5% scale.
            phase = UnityEngine.Random.value * 6.28f;
            bob = 3f + UnityEngine.Random.value * 5f;
            tilt = 1.2f + UnityEngine.Random.value * 1.6f;
            breathe = 0.025f + UnityEngine.Random.value * 0.03f;
            basePos = transform.localPosition;
            try
            {
                // A transparent child image drawn over the main one for the crossfade. If building
                // it fails, frames still swap, just without a fade.
                var fade = new GameObject("mm_art_fade", typeof(RectTransform));
                fade.transform.SetParent(img.transform, false);
                var rect = (RectTransform)fade.transform;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
                overlay = fade.AddComponent<Image>();
                overlay.preserveAspect = img.preserveAspect;
                overlay.raycastTarget = false;
                overlay.color = new Color(1f, 1f, 1f, 0f);
            }
            catch (Exception ex)
            {
                Guard.Report("art fade", ex);
                overlay = null;
            }
        }

        private void Update()
        {
            if (image == null || frames == null || frames.Length == 0)
                return;

            // Unscaled time keeps the art moving while the time scale is zero. At 2.4 fps and 10.2
            // s, position is 24.48; with 4 frames that gives index 0 and a raw blend of 0.48,
            // eased to about 0.47.
            float time = Time.unscaledTime;
            float position = time * fps;
            int index = (int)position % frames.Length;
            float blend = position - Mathf.Floor(position);
            blend = blend * blend * (3f - 2f * blend);

            image.sprite = frames[index];
            if (overlay != null)
            {
                // The overlay shows the next frame, wrapping from the last frame back to the
                // first.
                overlay.sprite = frames[(index + 1) % frames.Length];
                overlay.color = new Color(1f, 1f, 1f, blend);
            }

            // Values are set each frame, not accumulated, so the motion never drifts away from
            // basePos.
            transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(time * 1.3f + phase) * tilt);
            transform.localScale = Vector3.one * (1f + breathe * Mathf.Sin(time * 2.2f + phase));
            transform.localPosition = basePos + new Vector3(0f, Mathf.Sin(time * 1.7f + phase) * bob, 0f);
        }
    }
}
