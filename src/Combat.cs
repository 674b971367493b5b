using UnityEngine;
using Photon.Pun;

namespace MildMayhem;

/// <summary>Shared damage primitives so individual cards do not each reimplement radii,
/// falloff and owner checks.</summary>
internal static class Combat
{
    /// <summary>Owner-scoped damage of a share of max health to each enemy within `radius` of
    /// `center`, with distance falloff and optional outward knockback. Only runs on the owner's
    /// client. The `direct` player always takes full damage.</summary>
    public static int Blast(Player owner, Vector3 center, float radius, float pct, float knock,
                            float minFalloff = 0.45f, Player direct = null)
    {
        // On every client but the owner's this does nothing and reports zero hits.
        if (owner == null || !GameApi.IsMine(owner)) return 0;
        int hits = 0;
        foreach (Player p in GameApi.Players())
        {
            if (!GameApi.IsEnemy(owner, p)) continue;
            Vector2 diff = (Vector2)p.transform.position - (Vector2)center;
            // Takes 0.85 off for the body, so a player touching the center counts as distance 0.
            float dist = Mathf.Max(0f, diff.magnitude - Tuning.BodyRadius);
            bool isDirect = p == direct;
            if (dist > radius && !isDirect) continue;
            // Example with radius 4, distance 2 and minFalloff 0.45: Lerp(1, 0.45, 0.5) = 0.725.
            // The 0.01 floor keeps a zero radius from dividing by zero.
            float falloff = isDirect ? 1f : Mathf.Lerp(1f, minFalloff, Mathf.Clamp01(dist / Mathf.Max(0.01f, radius)));
            GameApi.DamagePct(p, pct * falloff, diff, owner);
            if (knock > 0f)
            {
                // A player sitting on the center has no usable direction, so the push goes
                // straight up.
                Vector2 kDir = diff.sqrMagnitude < 0.01f ? Vector2.up : diff.normalized;
                // The 0.35 upward bias lifts even a purely sideways push.
                kDir = (kDir + Vector2.up * 0.35f).normalized;
                Net.Knock(p, kDir * knock * falloff, null);
            }
            hits++;
        }
        return hits;
    }

    /// <summary>Whether the player lies within `radius` (plus the player's body radius) of the
    /// segment from a to b.</summary>
    public static bool Sweep(Vector2 a, Vector2 b, Player p, float radius)
    {
        // 0.425 is half of the 0.85 body allowance that Blast uses.
        float r = radius + 0.425f;
        return GameApi.DistToSegment((Vector2)p.transform.position, a, b) <= r;
    }

    /// <summary>Raised when a beam owned by `owner` hits `victim`; `dir` is the hit direction.</summary>
    public static event System.Action<Player, Player, Vector2> BeamHit;

    public static void RaiseBeamHit(Player owner, Player victim, Vector2 dir)
    {
        // With no subscribers the event is null.
        if (BeamHit != null) BeamHit(owner, victim, dir);
    }
}
