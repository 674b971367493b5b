/*
 * Shared balance constants, plus Show and Pct, which round a base percentage for display.
 */
using UnityEngine;

namespace MildMayhem
{
    internal static class Tuning
    {
        public const float AbilityDamage = 1f;
        public const float RawDamage = 1f;
        public const float BodyRadius = 0.85f;

        public const float MaxBulletDamage = 2.2f;
        public const float MaxBulletSpeed = 1.5f;

        public const float MeteorPct = 22f;
        public const float CowPct = 54f;

        public const float OddsStandard = 1f;
        public const float OddsWild = 0.93f;
        public const float OddsMayhem = 0.85f;
        public const float OddsJoke = 0.75f;
        public const float OddsTakeAll = 0.7f;

        /// <summary>
        /// Mathf.Round goes to the nearest whole number, so Pct(22.4f) gives "22%".
        /// </summary>
        public static float Show(float basePct) { return Mathf.Round(basePct); }
        public static string Pct(float basePct) { return Show(basePct).ToString("0") + "%"; }
    }
}
