/*
 * Loads pictures stored as resources inside the running assembly, decodes each into a sprite and
 * caches it by resource name. CardArt wraps one such sprite in a UI object that fills its parent.
 * Only successful loads enter the cache, so a missing or undecodable picture is looked up again on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace MildMayhem.Visuals
{
    /// <summary>
    /// Pictures embedded in the assembly, loaded once and cached; a missing or unreadable picture yields null.
    /// </summary>
    internal static class ImageBank
    {
        /// <summary>
        /// Keyed by the full manifest resource name passed to Get.
        /// </summary>
        private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

        public static Sprite Get(string name)
        {
            // Unity's overloaded null check makes a destroyed cached sprite count as absent, so it
            // is loaded again.
            if (Sprites.TryGetValue(name, out Sprite cached) && cached != null) return cached;
            try
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                {
                    if (stream == null)
                    {
                        Plugin.Log.LogWarning("picture missing in the dll: " + name);
                        return null;
                    }
                    byte[] data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                    // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                    // picture.
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    texture.filterMode = FilterMode.Bilinear;
                    if (!ImageConversion.LoadImage(texture, data))
                    {
                        return null;
                    }
                    // Pixels per unit at half the width makes every sprite two units wide: a
                    // 256-pixel-wide picture gets 128 pixels per unit.
                    Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f), texture.width / 2f);
                    Sprites[name] = sprite;
                    return sprite;
                }
            }
            catch (Exception error)
            {
                Guard.Report("image " + name, error);
                return null;
            }
        }

        /// <summary>
        /// A box stretched over its parent holding the picture, which keeps its aspect and ignores clicks.
        /// </summary>
        public static GameObject CardArt(string name)
        {
            // Zero offsets between full anchors make the box stretch over whatever it is parented
            // to; the caller does the parenting.
            GameObject box = new GameObject("mm_art_" + name, typeof(RectTransform));
            RectTransform boxRect = (RectTransform)box.transform;
            boxRect.anchorMin = Vector2.zero;
            boxRect.anchorMax = Vector2.one;
            boxRect.offsetMin = Vector2.zero;
            boxRect.offsetMax = Vector2.zero;

            GameObject pictureObject = new GameObject("img", typeof(RectTransform));
            pictureObject.transform.SetParent(box.transform, false);
            RectTransform pictureRect = (RectTransform)pictureObject.transform;
            pictureRect.anchorMin = Vector2.zero;
            pictureRect.anchorMax = Vector2.one;
            pictureRect.offsetMin = Vector2.zero;
            pictureRect.offsetMax = Vector2.zero;

            Image image = pictureObject.AddComponent<Image>();
            // May be null when the picture cannot be loaded; the box is still returned.
            image.sprite = Get(name);
            image.preserveAspect = true;
            // Clicks pass through to whatever lies beneath.
            image.raycastTarget = false;
            return box;
        }
    }
}
