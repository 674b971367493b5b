using UnityEngine;

namespace MildMayhem.Effects
{
    // Grows while it travels: damage ramps from the launch multiplier up to the
    // given maximum, and the skin scales up with it.
    public sealed class SnowballBullet : MonoBehaviour
    {
        private const float Grow = 1.2f;
        private const float StartMult = 1.2f;
        private ProjectileHit hit;
        private Transform skin;
        private Vector3 skinBase;
        private float t;
        private float end = 3.6f;
        private float current = 1f;

        public void Init(Transform skinTransform, float maxMultiplier)
        {
            hit = GetComponentInChildren<ProjectileHit>();
            skin = skinTransform;
            end = Mathf.Max(StartMult, maxMultiplier);
            if (skin != null) skinBase = skin.localScale;
            Apply(StartMult);
        }

        // Rescale the damage to the new multiplier.
        private void Apply(float target)
        {
            // Scaling by the ratio to the last multiplier keeps calls from compounding; current
            // starts at 1, so damage stays base times current.
            if (hit != null && current > 0f) hit.damage *= target / current;
            current = target;
        }

        private void Update()
        {
            // Capped at Grow, so after 1.2 seconds damage holds at end and the skin at 2.8 times
            // its base.
            t = Mathf.Min(Grow, t + Time.deltaTime);
            float k = t / Grow;
            Apply(StartMult + (end - StartMult) * k);
            if (skin != null) skin.localScale = skinBase * (1f + 1.8f * k);
        }
    }
}
