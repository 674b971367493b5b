using UnityEngine;

namespace MildMayhem.Effects
{
    // Small shared helpers for all the card behaviours. Nothing in here holds
    // state, so it is safe to call from anywhere.
    internal static class Mm
    {
        // A hard ceiling on the live bolt count, across every player. Past this
        // the fan and ring helpers spawn nothing.
        public const int BoltCap = 380;

        // ---------- small math / spawning ----------

        public static Vector2 Rot(Vector2 v, float deg)
        {
            float r = deg * Mathf.Deg2Rad;
            float cs = Mathf.Cos(r), sn = Mathf.Sin(r);
            return new Vector2(v.x * cs - v.y * sn, v.x * sn + v.y * cs);
        }

        // Evenly spread a fan of bolts across `spreadDeg` degrees around `dir`.
        public static void Fan(Player owner, Vector3 from, Vector2 dir, int n, float spreadDeg, float speed,
            float pct, Visuals.Kind kind, Color tint, float size = 1f, float life = 1.6f)
        {
            // The cap is checked once per call. A call that starts at or below it still spawns all
            // n, so the total can pass the cap by up to n.
            if (Bolt.ActiveCount > BoltCap) return;
            for (int i = 0; i < n; i++)
            {
                // One bolt flies straight along dir. Otherwise the ends sit at plus and minus half
                // the spread, e.g. n=3 over 30 degrees gives -15, 0, 15.
                float t = n == 1 ? 0f : Mathf.Lerp(-spreadDeg * 0.5f, spreadDeg * 0.5f, i / (float)(n - 1));
                Bolt.Spawn(owner, from, Rot(dir, t) * speed, pct, life, kind, tint, size, 0f, 0.85f, -1f, 0f, 0f, true, 0f);
            }
        }

        public static void Ring(Player owner, Vector3 from, int n, float speed, float pct,
            Visuals.Kind kind, Color tint, float size = 1f, float life = 1f, float offsetDeg = 0f)
        {
            if (Bolt.ActiveCount > BoltCap) return;
            for (int i = 0; i < n; i++)
            {
                // With n=4 and no offset the angles are 0, 90, 180, 270. With n=0 the loop never
                // runs, so there is no division by zero.
                float a = offsetDeg + i * 360f / n;
                Bolt.Spawn(owner, from, Rot(Vector2.right, a) * speed, pct, life, kind, tint, size, 0f, 0.85f, -1f, 0f, 0f, true, 0f);
            }
        }

        // ---------- cards ----------

        // Highest card count among enemies.
        public static int EnemyCards(Player owner)
        {
            // Returns 0 when there are no enemies or none have card data.
            int best = 0;
            foreach (Player q in GameApi.Players())
            {
                if (!GameApi.IsEnemy(owner, q)) continue;
                CharacterData d = q.GetComponent<CharacterData>();
                if (d != null && d.currentCards != null) best = Mathf.Max(best, d.currentCards.Count);
            }
            return best;
        }

        public static int Cards(Player p)
        {
            CharacterData d = p != null ? p.GetComponent<CharacterData>() : null;
            return d != null && d.currentCards != null ? d.currentCards.Count : 0;
        }
    }
}
