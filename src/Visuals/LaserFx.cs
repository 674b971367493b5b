/*
 * Animates a stretched beam sprite: each frame it narrows the Y scale with a flicker and fades the
 * alpha, then destroys the object when its lifetime is up.
 */
using UnityEngine;

namespace MildMayhem.Visuals
{
    // A flickering beam between two points that thins and fades.
    internal sealed class LaserFx : MonoBehaviour
    {
        private float life, t, thick;
        private SpriteRenderer sr;
        private float baseAlpha;

        public void Init(float lifeTime, float thickness)
        {
            // The 0.05-second floor keeps t / life finite.
            life = Mathf.Max(0.05f, lifeTime); thick = thickness;
            sr = GetComponent<SpriteRenderer>();
            baseAlpha = sr != null ? sr.color.a : 1f;
        }

        private void Update()
        {
            t += Time.deltaTime;
            float f = t / life;
            if (f >= 1f) { Destroy(gameObject); return; }
            Vector3 s = transform.localScale;
            // Example: at half life the height is 0.65 of the start thickness, plus or minus 15%
            // flicker. X scale is left as the caller set it.
            s.y = thick * (1f - f * 0.7f) * (1f + 0.15f * Mathf.Sin(t * 60f));
            transform.localScale = s;
            if (sr == null) { return; }
            Color c = sr.color;
            c.a = baseAlpha * (1f - f);
            sr.color = c;
        }
    }
}
